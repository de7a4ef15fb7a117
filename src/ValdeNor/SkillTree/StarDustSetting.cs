/*
 * Manages a row of item contents cloned from one hidden template. InitStarDust and SetNeedItem add
 * clones, SetStarDust with an ItemData list refreshes existing clones by index, and
 * ClearItemContent destroys them all. Icons load asynchronously and are applied to each clone when
 * ready.
 */
using System.Collections.Generic;
using ValdeNor.Item;
using UnityEngine;

namespace ValdeNor.SkillTree
{
    public class StarDustSetting : MonoBehaviour
    {
        [SerializeField]
        private SkillTreeItemContent starDustItem;
        [SerializeField]
        private Transform itemParent;

        private List<SkillTreeItemContent> itemContents = new List<SkillTreeItemContent>();
        public List<SkillTreeItemContent> ItemContents => itemContents;

        private void Awake()
        {
            // The template stays hidden, and only its clones are shown.
            starDustItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// スターダスト初期化.
        /// </summary>
        /// <param name="itemList"></param>
        public void InitStarDust(List<ItemData> itemList)
        {
            this.ClearItemContent();
            // A clone copies the template's active state, so the template is shown only while
            // cloning and is hidden again afterwards.
            this.starDustItem.gameObject.SetActive(true);
            for (int i = 0; i < itemList.Count; i++)
            {
                this.CreateItemContent(itemList[i]);
            }
            this.starDustItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Updates contents in place by position, so it needs at least as many contents as items,
        /// as after InitStarDust with the same list.
        /// </summary>
        public void SetStarDust(List<ItemData> itemList)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemContents[i].SetItemContent(itemList[i]);
                int index = i;
                SkillTreeManager.Instance.LoadDropImage(itemList[i].ItemID, itemList[i].ItemType, (sprite) =>
                {
                    // This callback reads its own copy of the index, so it stays the index this
                    // callback was made for even if the image loads after the loop has run on.
                    itemContents[index].SetSprite(itemList[index].ItemID, sprite, ItemManager.Instance.GetIconSize(ItemIconSize.Small));
                });

            }
        }

        /// <summary>
        /// 1コンテンツ生成.
        /// </summary>
        /// <param name="data"></param>
        private void CreateItemContent(ItemData data)
        {
            SkillTreeItemContent item = Instantiate(this.starDustItem, itemParent);

            item.SetItemContent(data);
            // The callback captures this clone, so an icon that loads late still reaches the right
            // content.
            SkillTreeManager.Instance.LoadDropImage(data.ItemID, data.ItemType, (sprite) =>
            {
                item.SetSprite(data.ItemID, sprite, ItemManager.Instance.GetIconSize(ItemIconSize.Small));
            });

            this.itemContents.Add(item);
        }

        public void SetNeedItem(ItemData data, int needCount, bool isNotEnough = false, bool isRainbowExchange = false)
        {
            SkillTreeItemContent item = Instantiate(this.starDustItem, itemParent);
            // Activated explicitly because the template is hidden and the clone copies that state.
            item.gameObject.SetActive(true);
            item.SetItemContent(data);
            item.SetItemNeedCount(needCount, isNotEnough, isRainbowExchange);
            
            SkillTreeManager.Instance.LoadDropImage(data.ItemID, data.ItemType, (sprite) =>
            {
                item.SetSprite(data.ItemID, sprite, ItemManager.Instance.GetIconSize(ItemIconSize.Small));
            });
            this.itemContents.Add(item);
        }

        /// <summary>
        /// Adds a new row for each given content, copying its need and flags; existing rows are
        /// kept, so call ClearItemContent first to replace them.
        /// </summary>
        public void SetStarDust(List<SkillTreeItemContent> contentList)
        {
            for (int i=0; i< contentList.Count; i++)
            {
                SetNeedItem(contentList[i].ItemData, contentList[i].NeedCount, contentList[i].IsNotEnough, contentList[i].IsRainbowExchange);
            }
        }

        public void ClearItemContent()
        {
            // Each clone is destroyed and its slot nulled, then the list is emptied so the
            // contents can be rebuilt.
            for (int i = 0; i < itemContents.Count; i++)
            {
                Destroy(itemContents[i].gameObject);
                itemContents[i] = null;
            }

            itemContents.Clear();
        }

        private void OnDestroy()
        {
            for (int i = 0; i < itemContents.Count; i++)
            {
                Destroy(itemContents[i].gameObject);
                itemContents[i] = null;
            }

            itemContents.Clear();
            itemContents = null;
        }
    }
}
