using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

namespace ValdeNor.Dialog
{
	/// <summary>
	/// カード育成で使うアイテム1つ分の表示。押すたびに使用数が増減し、所持数と使用数を表示する
	/// </summary>
	public class CardLevelUpItemContent : MonoBehaviour
	{
		[SerializeField] private Button itemButton = null;		// アイテムのボタン
		[SerializeField] private Image itemIcon = null;			// アイテムアイコン
		[SerializeField] private Text itemCountText = null;		// 所持数
		[SerializeField] private Text useItemCountText = null;	// 使用数
		[SerializeField] private GameObject useItemCountObj = null;	// 使用数の表示（使う時だけ出す）
		[SerializeField] private GameObject grayOutObj = null;	// 押せない時の表示

		private ItemData itemData;
		private IDisposable clickDisposable;

		/// <summary>アイテムID</summary>
		public int ItemID => itemData.ItemID;

		/// <summary>所持数</summary>
		public int ItemCount => itemData.ItemCount;

		/// <summary>1つ使った時の効果量（経験値）</summary>
		public int ItemEffectValue => itemData.ItemEffectValue;

		/// <summary>使用数</summary>
		public int UseItemCount { get; set; }

		/// <summary>
		/// Shows the item with its use count back at 0. The icon is loaded only when the item
		/// changes; onClick, when given, replaces the earlier click handler.
		/// </summary>
		public void SetItemContent(ItemData data, Action onClick = null)
		{
			bool isNewItem = itemData == null || itemData.ItemID != data.ItemID;
			itemData = new ItemData(data);
			UseItemCount = 0;
			UpdateItemCount();

			if (isNewItem)
			{
				ItemManager.Instance.LoadItemSprite(data.ItemID, data.ItemType, sprite => itemIcon.sprite = sprite);
			}

			if (onClick != null)
			{
				clickDisposable?.Dispose();
				clickDisposable = itemButton.OnClickAsObservable().Subscribe(_ => onClick()).AddTo(this);
			}
		}

		/// <summary>押せるかどうかの切り替え（押せない時はグレー表示）</summary>
		public void SetInteractable(bool isInteractable)
		{
			itemButton.interactable = isInteractable;
			if (grayOutObj != null) { grayOutObj.SetActive(!isInteractable); }
		}

		/// <summary>所持数と使用数の表示を更新する（使用数は1つ以上の時だけ出す）</summary>
		public void UpdateItemCount()
		{
			itemCountText.text = (ItemCount - UseItemCount).ToString();
			useItemCountText.text = UseItemCount.ToString();
			useItemCountObj.SetActive(UseItemCount > 0);
		}
	}
}
