/*
 * Fills one history row from plain values and switches between the card and item text layouts. It
 * sets the row's icon from a cache held by the owning PresentBoxPopup, loading the icon and adding
 * it to that cache on a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

namespace ValdeNor.UI
{
	/// <summary>
	/// One row of the present box's receipt history: the item received, its count and the date.
	/// </summary>
	public class HistoryCell : MonoBehaviour
	{
		[SerializeField] private Text nameText = null;
		[SerializeField] private Text descriptionText = null;
		[SerializeField] private Text countText = null;
		[SerializeField] private Text receiptDateText = null;
		[SerializeField] private Image itemIconImage = null;
		[SerializeField] private GameObject itemTextObj = null;
		[SerializeField] private GameObject cardTextObj = null;
		[SerializeField] private Text cardNameText = null;
		[SerializeField] private Text charaNameText = null;
		[SerializeField] private Text cardDescriptionText = null;
		[SerializeField] private Text cardCountText = null;

		public int PresentId { get; private set; }
		public int ItemType { get; private set; }

		/// <summary>
		/// Fills the row. The icon comes from the popup's cache when another row already loaded
		/// it; endAction runs once the icon is set, loaded or not.
		/// </summary>
		public void Initialize(int presentId, string itemName, string description, int itemCount, string receiptDate, int itemId, int itemType, PresentBoxPopup popup, Action endAction = null)
		{
			PresentId = presentId;
			ItemType = itemType;
			receiptDateText.text = receiptDate;

			// カード対応
			if (itemType == (int)Item.ItemType.Card)
			{
				itemTextObj.SetActive(false);
				cardTextObj.SetActive(true);
				// The card name comes from the popup, and the character name is whatever remains
				// of the full name after that part is removed.
				var cardName = popup.GetOnlyCardName(itemName);
				cardNameText.text = cardName;
				charaNameText.text = itemName.Replace(cardName, string.Empty);
				cardDescriptionText.text = description;
				cardCountText.text = string.Format("{0}", itemCount);
			}
			else
			{
				itemTextObj.SetActive(true);
				cardTextObj.SetActive(false);
				nameText.text = itemName;
				descriptionText.text = description;
				countText.text = string.Format("{0}", itemCount);
			}

			// Type and ID are keyed together, so an ID of one item type never picks up another
			// type's icon.
			var spriteKey = new KeyValuePair<int, int>(itemType, itemId);
			if (popup.iconDictionary.ContainsKey(spriteKey))
			{
				SetSprite(popup.iconDictionary[spriteKey]);
				endAction?.Invoke();
				return;
			}
			// The load is asynchronous, so endAction may run after Initialize returns.
			ItemManager.Instance.LoadItemSprite(itemId, (ItemType)itemType, iconSprite =>
			{
				SetSprite(iconSprite);
				// Another row may have cached the same icon while this load was pending, so the
				// key is checked again. Null results are not cached, so later rows retry the load.
				if (iconSprite != null && !popup.iconDictionary.ContainsKey(spriteKey))
				{
					popup.iconDictionary.Add(spriteKey, iconSprite);
				}
				endAction?.Invoke();
			});
		}

		private void SetSprite(Sprite iconSprite)
		{
			itemIconImage.sprite = iconSprite;
			// White leaves the sprite untinted; the size is set only when there is a sprite, so a
			// missing icon keeps the current size.
			itemIconImage.color = Color.white;
			if (iconSprite != null)
			{
				itemIconImage.rectTransform.sizeDelta = ItemManager.Instance.GetIconSize(ItemIconSize.Medium);
			}
		}
	}
}
