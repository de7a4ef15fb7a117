using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ValdeNor.UI
{
	/// <summary>
	/// スクロールビューのコンテンツに付けるリスト表示。
	/// テンプレートのセルを複製してデータの数だけ並べ、セルごとに表示の更新を呼ぶ。
	/// </summary>
	public class InfiniteScroll : UIBehaviour
	{
		/// <summary>複製するセルのテンプレート（非表示のまま使う）</summary>
		[SerializeField] protected RectTransform itemBase = null;
		/// <summary>並べる方向</summary>
		[SerializeField] protected Direction direction = Direction.Vertical;
		/// <summary>セル1つ分の大きさ（並べる方向の長さ）</summary>
		[SerializeField] protected float itemSize = 100f;
		/// <summary>最初に作っておくセルの数（画面に入る数）</summary>
		public int instantateItemCount = 9;

		/// <summary>作ったセル（並び順）</summary>
		protected List<RectTransform> itemList = new List<RectTransform>();
		/// <summary>セルの表示を更新する処理</summary>
		protected Action<Transform, int> onUpdateItem;

		private RectTransform rectTransform;

		protected RectTransform RectTransform
		{
			get
			{
				if (rectTransform == null) { rectTransform = GetComponent<RectTransform>(); }
				return rectTransform;
			}
		}

		/// <summary>
		/// Builds the list for count entries. A cell is made for every entry, at least
		/// instantateItemCount of them; cells past the data are still passed to onUpdateItem,
		/// whose index check hides them.
		/// </summary>
		public void Initialize(Action<Transform, int> onUpdateItem, int count)
		{
			this.onUpdateItem = onUpdateItem;
			if (itemBase != null) { itemBase.gameObject.SetActive(false); }

			int cellCount = Mathf.Max(count, instantateItemCount);
			while (itemList.Count < cellCount)
			{
				itemList.Add(CreateItem());
			}

			UpdateItems(count);
		}

		/// <summary>表示を更新する処理を差し替えて、今のセルを描き直す</summary>
		public void UpdateItemData(Action<Transform, int> onUpdateItem, int count)
		{
			this.onUpdateItem = onUpdateItem;
			UpdateItems(count);
		}

		/// <summary>データの数に合わせてコンテンツの長さを決める</summary>
		public void SetScrollRange(int count)
		{
			SetContentSize(itemSize * count);
		}

		/// <summary>コンテンツの並べる方向の長さを設定する</summary>
		protected void SetContentSize(float size)
		{
			var sizeDelta = RectTransform.sizeDelta;
			if (direction == Direction.Vertical) { sizeDelta.y = size; }
			else { sizeDelta.x = size; }
			RectTransform.sizeDelta = sizeDelta;
		}

		/// <summary>セルを先頭から大きさの分ずつ並べる</summary>
		protected virtual void LayoutItems()
		{
			for (int i = 0; i < itemList.Count; i++)
			{
				SetItemPosition(itemList[i], itemSize * i);
			}
		}

		/// <summary>セルを先頭からpositionの位置に置く</summary>
		protected void SetItemPosition(RectTransform item, float position)
		{
			item.anchoredPosition = direction == Direction.Vertical ? new Vector2(0f, -position) : new Vector2(position, 0f);
		}

		/// <summary>セルの並べる方向の長さ</summary>
		protected float GetItemSize(RectTransform item)
		{
			return direction == Direction.Vertical ? item.sizeDelta.y : item.sizeDelta.x;
		}

		private void UpdateItems(int count)
		{
			for (int i = 0; i < itemList.Count; i++)
			{
				itemList[i].gameObject.SetActive(true);
				// The callback decides what the cell shows and hides cells past the data.
				onUpdateItem?.Invoke(itemList[i], i);
			}
			LayoutItems();
		}

		private RectTransform CreateItem()
		{
			var item = Instantiate(itemBase, transform, false);
			item.name = itemBase.name + itemList.Count;
			return item;
		}
	}
}
