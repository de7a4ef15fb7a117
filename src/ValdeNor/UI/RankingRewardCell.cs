/*
 * Shows one ranking reward row with a name, a count with 個 and a medium-size icon. The icon is
 * cached in the popup's iconDictionary by item id alone, so two types sharing an id share one
 * entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

namespace ValdeNor.UI
{
    public class RankingRewardCell : MonoBehaviour
    {
        [SerializeField]
        private Image ItemIcon = default;
        [SerializeField]
        private Text nameText = default;
        [SerializeField]
        private Text countText = default;

        private EventRankingRewardPopup popup;

        /// <summary>
        /// A cache hit assigns the sprite at once. A miss loads through ItemManager, and a failed
        /// load clears the sprite, sets white and still calls endAction.
        /// </summary>
        private void SetSprite(int itemId,ItemType type, Action endAction = null)
        {
            ItemIcon.rectTransform.sizeDelta = ItemManager.Instance.GetIconSize(ItemIconSize.Medium);
            if (popup.iconDictionary.ContainsKey(itemId))
            {
                ItemIcon.sprite = popup.iconDictionary[itemId];
                if (endAction != null)
                {
                    endAction();
                }
            }
            else
            {
                ItemManager.Instance.LoadItemSprite(itemId, type,
                    iconSprite =>
                    {
                        if (iconSprite == null)
                        {
                            ItemIcon.sprite = null;
                            ItemIcon.color = Color.white;
                            if (endAction != null)
                            {
                                endAction.Invoke();
                            }
                            return;
                        }

                        ItemIcon.sprite = iconSprite;
                        // Guarded because another load of the same id may have added it first.
                        if (!popup.iconDictionary.ContainsKey(itemId))
                        {
                            popup.iconDictionary.Add(itemId, iconSprite);
                        }

                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                );
            }
        }

        public void Initialize(EventRankingRewardPopup popup, RewardData data, Action endAction = null)
        {
            // popup is set before SetSprite, which reads its dictionary.
            this.popup = popup;
            nameText.text = data.ItemName;
            countText.text = string.Format("{0}個", data.AddCount);
            SetSprite(data.ItemID,data.ItemType,endAction);
        }
    }
}
