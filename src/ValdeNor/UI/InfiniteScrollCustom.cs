using UnityEngine;

namespace ValdeNor.UI
{
	/// <summary>
	/// 大きさの違うセルを並べるリスト表示。セルは表示を更新した後の大きさに間隔を空けて並ぶ
	/// </summary>
	public class InfiniteScrollCustom : InfiniteScroll
	{
		/// <summary>セル同士の間隔</summary>
		public float cellSpacing = 0f;

		/// <summary>コンテンツの長さを直接設定する（セルの大きさと間隔の合計）</summary>
		public void SetScrollRange(float size)
		{
			SetContentSize(size);
		}

		/// <summary>
		/// Each shown cell follows the one before it by that cell's own size plus cellSpacing; hidden
		/// cells take no room.
		/// </summary>
		protected override void LayoutItems()
		{
			float position = 0f;
			foreach (var item in itemList)
			{
				if (!item.gameObject.activeSelf) { continue; }
				SetItemPosition(item, position);
				position += GetItemSize(item) + cellSpacing;
			}
		}
	}
}
