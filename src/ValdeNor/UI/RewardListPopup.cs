/*
 * Fills a list of reward rows, one ItemContent copy per reward under contentParent, and closes
 * when the tap button is pressed. PopupManager calls Initialize and then Open. Open reaches
 * InitializeUI through PopupBase.OnStart, which wires the tap. After the close animation, a tap
 * sends 1 and completes the stream PopupManager waits on.
 */
using ValdeNor.Card;
using ValdeNor.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    /// <summary>
    /// 報酬リストポップアップ
    /// </summary>
    public class RewardListPopup : PopupBase
    {
        [SerializeField]
        private Button tapButton = null;
        [SerializeField]
        private Transform contentParent = null;
        [SerializeField]
        private ItemContent itemContent = null;

        // 切り捨てる文字数
        private const int maxItemNameLength = 16;
        // アイテムコンテントリスト
        private List<ItemContent> itemContentList = new List<ItemContent>();
        // カードアイテムコンテントリスト
        private List<ItemContent> cardItemContentList = new List<ItemContent>();

        /// <summary>
        ///  報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報</param>
        /// <returns>報酬リスト</returns>
        public RewardListPopup Initialize(SkillTreeRewardData[] rewardData)
        {
            // Rows are only ever added, never cleared, so each call appends to the rows already
            // built. Skill tree rewards are never merged.
            foreach (var data in rewardData)
            {
                CreateItemContent(data);
            }

            return this;
        }

        /// <summary>
        ///  報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報</param>
        /// <returns>報酬リスト</returns>
        public RewardListPopup Initialize(RewardData[] rewardData)
        {
            // Each reward goes through the lookup below, so counts for a matching row add up
            // instead of making a new row.
            foreach (var data in rewardData)
            {
                CreateItemContent(data);
            }

            return this;
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報</param>
        public void CreateItemContent(RewardData rewardData)
        {
            // Only ID, type, count and name reach the row; ItemEffectType is not used.
            CreateItemContent(rewardData.ItemID, rewardData.ItemType, rewardData.AddCount, rewardData.ItemName);
        }

        /// <summary>
        /// Merging here matches on ItemID and item type, so rewards of different types with the same
        /// ID keep separate rows.
        /// </summary>
        private void CreateItemContent(int itemID, ItemType itemType, int itemNum, string itemName = "")
        {
            // Same-ID, same-type entries merge into one row only when the item type counts up;
            // otherwise each reward gets its own row, so duplicates of a non-counting type appear
            // separately.
            var content = itemContentList.FirstOrDefault(i => i.ItemData.ItemID == itemID && i.ItemData.ItemType == itemType);
            // 同じアイテムの場合
            if (content != null && !ItemManager.Instance.IsNotActiveItemCount(itemType))
            {
                // 個数増加
                content.AddItemCount(itemNum);
            }
            else
            {
                // 生成
                ItemContent itemContent = Instantiate(this.itemContent, contentParent);
                // The template field itself is only copied; each copy is switched on here.
                itemContent.gameObject.SetActive(true);

                // Names over 16 characters become their first 15 plus an ellipsis, so a
                // 20-character name ends up 16 long. A 16-character name is left alone.
                if (itemName.Length > maxItemNameLength)
                {
                    // n文字超えた場合、n文字でカットし「…」を後ろにつける
                    itemName = itemName.Substring(0, 15);
                    itemName += "…";
                }
                // Every reward row uses the medium icon size.
                itemContent.SetItemContent(itemID, itemType, itemNum, itemName,
                                           ItemManager.Instance.GetIconSize(ItemIconSize.Medium));
                // リストに追加
                itemContentList.Add(itemContent);
            }
        }

        /// <summary>
        /// 報酬リストを作成する
        /// </summary>
        /// <param name="rewardData">報酬情報</param>
        private void CreateItemContent(SkillTreeRewardData rewardData)
        {
            ItemContent itemContent = Instantiate(this.itemContent, contentParent);
            itemContent.gameObject.SetActive(true);

            // Active, Stylish and Elegant are the three types PopupManager skips for popups of
            // their own. They get a localized count label; other types keep the row's default.
            switch (rewardData.ItemType)
            {
                case SkillTreeItemType.Active:
                case SkillTreeItemType.Stylish:
                case SkillTreeItemType.Elegant:
                    itemContent.CountName = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Reward.SkillTreeParameterCount);
                    break;
                default:
                    break;
            }

            // Truncation writes back into the SkillTreeRewardData passed in, so the caller's
            // object keeps the shortened name.
            if (rewardData.ItemName.Length > maxItemNameLength)
            {
                // n文字超えた場合、n文字でカットし「…」を後ろにつける
                rewardData.ItemName = rewardData.ItemName.Substring(0, 15);
                rewardData.ItemName += "…";
            }
            // Added to the same list that the RewardData lookup searches.
            itemContent.SetItemContent(rewardData);
            // リストに追加
            itemContentList.Add(itemContent);
        }

        private void OnDestroy()
        {
            itemContentList.Clear();
            itemContentList = null;
        }

        protected override void InitializeUI()
        {
            tapButton.OnClickAsObservable().Subscribe(OnClickTapButton).AddTo(this);
        }

        /// <summary>
        /// bgp is created by PopupBase.Open. If the popup was not opened through it, bgp stays null
        /// and a tap only plays the close animation.
        /// </summary>
        private void OnClickTapButton(Unit a)
        {
            popAnim.Close().Subscribe(_ => {
                // nullチェック
                if (bgp != null)
                {
                    // 戻り値を送る。動かないとき、Wait()で処理が止まるため。
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
