/*
 * One row in the soul link reward list. It shows the item name, the level formatted into a
 * localized template, the added count and a done mark when the reward was received. The item icon
 * is created under itemImage only on the first Initialize, so later calls update the text but keep
 * that first icon.
 */
using VELBEVEX.Network;
using ValdeNor.Item;
using ValdeNor.LocalizeText;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class SoulLinkRewardCell : MonoBehaviour
    {
        [SerializeField]
        private Text itemNameText;
        [SerializeField]
        private Text soulLinkLevelText;
        [SerializeField]
        private Text countText;
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private GameObject doneImageObj;

        private ItemImage itemIcon;

        public void Initialize(DancerSoulLinkRewardList.ResponseBody.BasicData.RewardData data)
        {
            itemNameText.text = data.Reward.ItemName;
            soulLinkLevelText.text = string.Format(LocalizeTextManager.GetText(TextType.SoulLink.SoulLinkLevel), data.Level);
            countText.text = data.Reward.AddCount.ToString();
            doneImageObj.SetActive(data.IsReceivedReward);

            // Only the first call creates an icon, even if a later call carries a different item.
            if (itemIcon == null)
            {
                itemIcon = ItemManager.Instance.CreateItemImage(data.Reward.ItemId, itemImage.transform,
                    ItemManager.Instance.GetIconSize(ItemIconSize.Medium), (ItemType)data.Reward.ItemType);
            }
        }
    }
}
