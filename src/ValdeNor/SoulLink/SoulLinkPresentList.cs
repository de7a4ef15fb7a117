/*
 * Fills a present list with one ItemContent per ItemData, cloned from a template. Icon sprites are
 * cached by item ID across calls. Each call first destroys the rows from the previous call. Icons
 * already cached build their row at once, and the others load through ItemManager and build their
 * row in the load callback. SetPostition slides the panel to one of two x positions.
 */
using DG.Tweening;
using ValdeNor.Item;
using ValdeNor.Menu;
using ValdeNor.UI;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.SoulLink
{
    /// <summary>
    /// プレゼント画面のプレゼント一覧
    /// </summary>
    public class SoulLinkPresentList : MonoBehaviour
    {
        [SerializeField]
        private Transform contentParent;
        [SerializeField]
        private ItemContent contentItem;
        [SerializeField]
        private float leftPos = -385f;
        [SerializeField]
        private float rightPos = 385f;

        private RectTransform rectTrans;

        private List<ItemContent> itemContentList = new List<ItemContent>();
        private Dictionary<int, Sprite> itemIconDict = new Dictionary<int, Sprite>();

        /// <summary>
        /// プレゼント一覧を設定する
        /// </summary>
        public void SetPresentList(List<ItemData> itemList, Action<ItemData> tapAction, Action endAction = null)
        {
            // Old rows are destroyed so repeated calls do not stack lists.
            if (itemContentList != null && itemContentList.Count > 0)
            {
                for (int i = 0; i < itemContentList.Count; i++)
                    Destroy(itemContentList[i].gameObject);
                itemContentList.Clear();
            }

            // The template stays active until the last item has been handled, then it is hidden.
            contentItem.gameObject.SetActive(true);

            for (int i = 0; i < itemList.Count; i++)
            {
                // Copies the loop index so each load callback reads its own item and not the
                // loop's final value.
                int _i = i;

                if (!itemIconDict.ContainsKey(itemList[i].ItemID))
                {
                    // アイテムアイコン読み込み
                    ItemManager.Instance.LoadResourcesData(AssetPath.ItemIconImage(itemList[_i].ItemID, itemList[_i].ItemType),
                        (iconSprite) =>
                         {
                             itemIconDict.Add(itemList[_i].ItemID, iconSprite);
                             CreateContent(itemList[_i], iconSprite, tapAction);

                             // The end step is tied to the last index, not to every load
                             // finishing. Rows from loads are added in the order the loads
                             // complete. An empty list leaves the template active and never calls
                             // endAction.
                             if (_i == itemList.Count - 1)
                             {
                                 contentItem.gameObject.SetActive(false);

                                 if (endAction != null)
                                     endAction.Invoke();
                             }
                         });
                }
                else
                {
                    CreateContent(itemList[i], itemIconDict[itemList[i].ItemID], tapAction);

                    if (_i == itemList.Count - 1)
                    {
                        contentItem.gameObject.SetActive(false);

                        if (endAction != null)
                            endAction.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// コンテンツを作る処理
        /// </summary>
        public void CreateContent(ItemData itemData, Sprite icon, Action<ItemData> tapAction)
        {
            var content = Instantiate(contentItem, contentParent);
            content.gameObject.SetActive(true);

            content.SetItemContent(itemData, icon, ItemManager.Instance.GetIconSize(ItemIconSize.Medium));
            // Items with a count of 0 still get a row, but it cannot be interacted with.
            content.SetInteractable(itemData.ItemCount > 0);

            content.OnClickAsObservable()
                .Subscribe(_ => {
                    // The callback receives the row's own ItemData.
                    tapAction(content.ItemData);
                })
                .AddTo(this);

            itemContentList.Add(content);
        }

        public void SetPostition(bool isLeft)
        {
            if (rectTrans == null)
                rectTrans = GetComponent<RectTransform>();

            // Only x changes, between leftPos and rightPos (-385 and 385 by default). The current
            // y is kept.
            rectTrans.anchoredPosition = new Vector2((isLeft ? leftPos : rightPos), rectTrans.anchoredPosition.y);
        }

        /// <summary>
        /// Destroys the created rows and drops both collections.
        /// </summary>
        private void OnDestroy()
        {
            if (itemContentList.Count > 0)
            {
                for (int i = 0; i < itemContentList.Count; i++)
                    Destroy(itemContentList[i].gameObject);
            }

            itemContentList.Clear();
            itemContentList = null;

            itemIconDict.Clear();
            itemIconDict = null;
        }
    }
}
