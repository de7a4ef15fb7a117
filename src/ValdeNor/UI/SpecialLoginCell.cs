/*
 * Shows one day of the special strip. It writes a localized day label and the reward count, sets
 * the done, grey and today markers by status, and creates the item icon. The icon reports loading
 * through endAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;
using ValdeNor.Item;

namespace ValdeNor.UI
{
    public class SpecialLoginCell : MonoBehaviour
    {
        [SerializeField] private Text dateText;
        [SerializeField] private Text countText;
        [SerializeField] private GameObject doneIcon;
        [SerializeField] private GameObject grayScale;
        [SerializeField] private GameObject todayLandmark;
        [SerializeField] private Transform itemIconParent;
        [SerializeField] private Vector2 itemIconSize = new Vector2(60, 60);

        private ItemImage itemIcon;
        private int itemId;

        public void Initialize(int date, int itemId, int count, int state, ItemType itemType = ItemType.None, Action endAction = null)
        {
            // The localized Day text is a format string, and the day number is put into its first
            // slot.
            dateText.text = string.Format(LocalizeTextManager.GetText(TextType.LoginBonus.Day), date);
            countText.text = count.ToString();
            this.itemId = itemId;

            // Status 0 and 1 set all three markers, and status 3 sets them too, with grey on.
            // Status 2 only hides the done icon and leaves grey and today as the prefab has them.
            // Other values change nothing.
            if (state == 0)
            {
                doneIcon.SetActive(false);
                grayScale.SetActive(false);
                todayLandmark.SetActive(false);
            }
            else if (state == 1)
            {
                doneIcon.SetActive(true);
                grayScale.SetActive(false);
                todayLandmark.SetActive(false);
            }
            else if (state == 2)
            {
                doneIcon.SetActive(false);
            }
            else if (state == 3)
            {
                grayScale.SetActive(true);
                doneIcon.SetActive(false);
                todayLandmark.SetActive(false);
            }

            // The icon is created only on the first call. A repeated Initialize keeps the old icon
            // and drops the new endAction.
            if (itemIcon == null)
            {
                itemIcon = ItemManager.Instance.CreateItemImage(this.itemId, itemIconParent, itemIconSize, itemType, endAction);
            }
        }
    }
}
