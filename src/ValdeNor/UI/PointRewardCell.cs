/*
 * Shows one reward row (name, count and icon) for either an EventPointRewardPopup or an
 * EventConfirmationPopup, with one Initialize and SetSprite pair for each. Both look up the icon
 * in the popup's iconDictionary, keyed by item type and id so the same id under two types stays
 * apart, and load it through ItemManager on a miss. The point reward form uses the medium icon
 * size and a count with 個; the confirmation form uses a fixed 64 by 64 size and the bare number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

namespace ValdeNor.UI
{
    public class PointRewardCell : MonoBehaviour
    {
        [SerializeField]
        private Image itemImage = default;
        [SerializeField]
        private Text nameText = default;
        [SerializeField]
        private Text countText = default;
        /// <summary>
        /// Fixed icon size used only by the confirmation popup form.
        /// </summary>
        private Vector2 itemSize = new Vector2(64f, 64f);

        /// <summary>
        /// 先に読んだものを参照するよう修正
        /// </summary>
        private void SetSprite(EventPointRewardPopup popup, int itemId,ItemType itemType, Action endAction = null)
        {

            // The key holds the type as its first value and the id as its second; for example,
            // type 3 with id 10 gives (3, 10).
            KeyValuePair<int, int> idCountPair = new KeyValuePair<int, int>((int)itemType, itemId);
            itemImage.rectTransform.sizeDelta = ItemManager.Instance.GetIconSize(ItemIconSize.Medium);
            if (popup.iconDictionary.ContainsKey(idCountPair))
            {
                itemImage.sprite = popup.iconDictionary[idCountPair];
                if (endAction != null)
                {
                    endAction();
                }
            }
            else
            {
                // A failed load clears the sprite, sets white and still calls endAction. A success
                // is cached unless another load of the same key got there first, which avoids a
                // duplicate-key error.
                ItemManager.Instance.LoadItemSprite(itemId, itemType, 
                    iconSprite =>
                    {
                        if (iconSprite == null)
                        {
                            itemImage.sprite = null;
                            itemImage.color = Color.white;
                            if (endAction != null)
                            {
                                endAction.Invoke();
                            }

                            return;
                        }

                        itemImage.sprite = iconSprite;
                        if (!popup.iconDictionary.ContainsKey(idCountPair))
                        {
                            popup.iconDictionary.Add(idCountPair, iconSprite);
                        }

                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                );
            }
        }

        public void Initialize(EventPointRewardPopup popup, RewardData rewardData, Action endAction = null)
        {
            nameText.text = rewardData.ItemName;
            // For example, AddCount 5 shows as 5個.
            countText.text = string.Format("{0}個", rewardData.AddCount);
            SetSprite(popup, rewardData.ItemID, rewardData.ItemType, endAction);
        }

        /// <summary>
        /// 交換顔した際の表示に使用する
        /// </summary>
        private void SetSprite(EventConfirmationPopup popup, int itemId, ItemType itemType, Action endAction = null)
        {

            KeyValuePair<int, int> idCountPair = new KeyValuePair<int, int>((int)itemType, itemId);
            itemImage.rectTransform.sizeDelta = itemSize;
            if (popup.iconDictionary.ContainsKey(idCountPair))
            {
                itemImage.sprite = popup.iconDictionary[idCountPair];
                if (endAction != null)
                {
                    endAction();
                }
            }
            else
            {
                ItemManager.Instance.LoadItemSprite(itemId, itemType,
                    iconSprite =>
                    {
                        // 読み込みに時間がかかるとnullの可能性がある
                        if (iconSprite == null)
                        {
                            itemImage.sprite = null;
                            itemImage.color = Color.white;
                            if (endAction != null)
                            {
                                endAction.Invoke();
                            }
                            return;
                        }

                        // Unity's equality treats a destroyed image as null. If the cell was
                        // destroyed while loading, the callback returns without caching or calling
                        // endAction.
                        if (itemImage == null)
                        {
                            return;
                        }

                        itemImage.sprite = iconSprite;
                        if (!popup.iconDictionary.ContainsKey(idCountPair))
                        {
                            popup.iconDictionary.Add(idCountPair, iconSprite);
                        }

                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                );
            }
        }
        public void Initialize(EventConfirmationPopup popup, RewardData rewardData, Action endAction = null)
        {
            nameText.text = rewardData.ItemName;
            // The confirmation form shows the count as a bare number, with no 個 suffix.
            countText.text = rewardData.AddCount.ToString();
            SetSprite(popup,rewardData.ItemID, rewardData.ItemType,endAction);
        }
    }
}
