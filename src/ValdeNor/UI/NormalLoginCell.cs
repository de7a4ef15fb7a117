/*
 * Shows one day of the normal calendar. Initialize writes the day and count, toggles child objects
 * by status, and creates the item icon, which reports loading through endAction. SetEmptyImage and
 * HideCell are used instead for days without data or outside the month.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;
using System;

namespace ValdeNor.UI
{
    public class NormalLoginCell : MonoBehaviour
    {
        [SerializeField] private Text dateText;
        [SerializeField] private Text countText;
        [SerializeField] private GameObject doneIcon;
        [SerializeField] private GameObject emptyImageObj;
        [SerializeField] private GameObject grayScaleObj;
        [SerializeField] private GameObject itemInfoObj;
        [SerializeField] private GameObject dateBaseObj;
        [SerializeField] private GameObject todayLandmark;
        [SerializeField] private Transform itemIconParent;
        [SerializeField] private Vector2 itemIconSize = new Vector2(64, 64);
        [SerializeField] private GameObject uiControlObj;

        private ItemImage itemIcon;
        private int itemId;

        public void Initialize(int date, int count, int state, int id, ItemType itemType = ItemType.None, Action endAction = null)
        {
            dateText.text = date.ToString();
            countText.text = count.ToString();
            itemId = id;

            // Status 1 hides the item info and date and shows the done icon. Status 2 shows the
            // today marker. Status 3 hides the item info and greys the cell. Any other value
            // leaves the prefab's defaults.
            if (state == 1)
            {
                itemInfoObj.SetActive(false);
                dateBaseObj.SetActive(false);
                doneIcon.SetActive(true);
            }
            else if (state == 2)
            {
                todayLandmark.SetActive(true);
            }
            else if (state == 3)
            {
                itemInfoObj.SetActive(false);
                grayScaleObj.SetActive(true);
            }

            // The icon is created only on the first call. A repeated Initialize keeps the old icon
            // and does not pass on that call's endAction.
            if (itemIcon == null)
            {
                itemIcon = ItemManager.Instance.CreateItemImage(itemId, itemIconParent, itemIconSize, itemType, endAction);
            }
        }

        public void SetEmptyImage(bool isEmpty)
        {
            emptyImageObj.SetActive(isEmpty);
            itemInfoObj.SetActive(!isEmpty);
            dateBaseObj.SetActive(!isEmpty);
        }

        public void HideCell()
        {
            // The Image component is disabled as well as deactivated, so the slot draws nothing.
            uiControlObj.GetComponent<Image>().enabled = false;
            uiControlObj.SetActive(false);
        }
    }
}
