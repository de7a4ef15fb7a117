/*
 * Fills a single-reward popup with localized date and acquisition texts, creates its item icon
 * once, and wires the close button. It returns itself so the caller can chain calls. Closing plays
 * the close animation, then pushes 1 into bgp and completes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static VELBEVEX.Network.HomeIndex.ResponseBody.BasicData;
using ValdeNor.LocalizeText;
using ValdeNor.Item;
using UniRx;

namespace ValdeNor.UI
{
    public class TotalLoginBonusPopup : PopupBase
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Text dateText;
        [SerializeField] private Text itemText;
        [SerializeField] private Transform itemIconParent;

        private ItemImage itemIcon;

        public TotalLoginBonusPopup Initialize(int date, int itemCount, string itemName, int itemId, ItemType itemType = ItemType.None)
        {
            dateText.text = string.Format(LocalizeTextManager.GetText(TextType.LoginBonus.EntranceAnniversary), date);
            // The AcquisitionMessage format gets the item name as its first argument and the count
            // as its second.
            itemText.text = string.Format(LocalizeTextManager.GetText(TextType.LoginBonus.AcquisitionMessage), itemName, itemCount);

            if (itemIcon == null)
            {
                itemIcon = ItemManager.Instance.CreateItemImage(itemId, itemIconParent, itemType: itemType);
            }
            // Each call adds another subscription to the close button, so Initialize is meant to
            // run once per popup.
            closeButton.OnClickAsObservable().Subscribe(ClosePopup).AddTo(this);

            return this;
        }

        private void ClosePopup(Unit _)
        {
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                })
                .AddTo(this);
        }
    }
}
