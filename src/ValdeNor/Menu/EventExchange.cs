/*
 * Runs an item exchange screen. Init disables the exchange button, wires its click and fills any
 * missing cost slots, then SetKariData builds fifteen ExchangeData rows and loads the icon for
 * each held-cost slot. Once every slot icon has loaded, the InfiniteScroll list is built and calls
 * SetExchangeItem to fill each recycled EventExchangeCell. Cells report each plus and minus step
 * through PlusProductInfo and MinusProductInfo, which keep productInfoDic, totalCosts and each
 * row's SelectedNum in step, and enable the button only while every total fits its held amount.
 * The click handler logs the selected products in ProductId order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.UI;
using UniRx.Triggers;
using ValdeNor.Item;
using UniRx;

namespace ValdeNor.Menu
{
    public class EventExchange : MenuChildScene
    {
        /// <summary>
        /// Holds one exchangeable product. Every value is fixed at construction except SelectedNum,
        /// which starts at 0 and lets a recycled cell show the count chosen earlier for this row.
        /// </summary>
        public class ExchangeData
        {
            /// <summary>
            /// The cost argument is stored as CostType, the 1-based cost slot that PlusProductInfo
            /// turns into an index by subtracting 1; price is the amount added for each selection.
            /// </summary>
            public ExchangeData(int productId, int itemId, int type, string name, int count, int exchangeItemId,int exchangeItemType,int price,int cost)
            {
                ProductId = productId;
                ItemId = itemId;
                ItemType = type;
                ItemName = name;
                RemainingCount = count;
                ExchangeItemId = exchangeItemId;
                ExchangeItemType = exchangeItemType;
                Price = price;
                CostType = cost;
                SelectedNum = 0;
            }
            public int ProductId { get; private set; }
            public int ItemId { get; private set; }
            public int ItemType { get; private set; }
            public string ItemName { get; private set; }
            /// <summary>
            /// 残り交換可能回数
            /// </summary>
            public int RemainingCount { get; private set; }
            public int ExchangeItemId { get;private set; }
            public int ExchangeItemType { get; private set; }
            public int Price { get; private set; }
            public int CostType { get; private set; }
            public int SelectedNum { get; private set; }

            /// <summary>
            /// Called by PlusProductInfo and MinusProductInfo with the count held in
            /// productInfoDic, so the row and the dictionary agree.
            /// </summary>
            public void UpdateSelectedNumber(int num)
            {
                SelectedNum = num;
            }
        }

        [SerializeField]
        private Button exchangeButton = default;
        [SerializeField]
        private Image[] possessionItemIcons = default;
        [SerializeField]
        private Text[] possessionItemCountTexts = default;
        [SerializeField]
        private Image[] totalPriceItemIcons = default;
        [SerializeField]
        private Text[] totalPriceItemCountTexts = default;
        [SerializeField]
        private InfiniteScroll infiniteScroll = default;

        /// <summary>
        /// Rows are indexed by scroll position, and in the SetKariData rows ProductId equals that
        /// index. Lookups by ProductId use First, which throws if no row matches.
        /// </summary>
        private ExchangeData[] exchangeDataArray;
        /// <summary>
        /// Sprite cache keyed by item id only. It is shared with every EventExchangeCell through
        /// SetSprite, so each icon is loaded once.
        /// </summary>
        public Dictionary<int, Sprite> iconDictionary = new Dictionary<int, Sprite>();
        /// <summary>
        /// Maps ProductId to its selected count. Entries are removed when the count reaches zero,
        /// so Count is the number of distinct products selected.
        /// </summary>
        private Dictionary<int, int> productInfoDic = new Dictionary<int, int>();
        /// <summary>
        /// Both arrays are indexed by cost type minus 1 and sized from the slot arrays, so slot i
        /// compares totalCosts[i] with possessionCounts[i].
        /// </summary>
        private int[] possessionCounts;
        private int[] totalCosts;
        /// <summary>
        /// isLoadedIcon, endCount and maxCellNumber track the first fill of the list: endCount
        /// counts finished item icons until it reaches maxCellNumber.
        /// </summary>
        private bool isLoadedIcon;
        private int maxCellNumber = 0;
        private int endCount;

        /// <summary>
        /// Order matters here. SetUIs must create the slot arrays before SetKariData sizes
        /// possessionCounts and totalCosts from them. The button stays disabled until a selection
        /// fits the held amounts.
        /// </summary>
        public override void Init(Action initEndEvent = null)
        {
            exchangeButton.interactable = false;
            SetUIs();
            base.Init(initEndEvent);
            SetKariData();
        }

        /// <summary>
        /// 交換ボタンの登録
        /// </summary>
        private void SetUIs()
        {
            // AddTo ties the click subscription to this component's lifetime.
            exchangeButton.OnClickAsObservable().Subscribe(OnClickExchangeButton).AddTo(this);
            // The scene held one possession slot and one total slot a cost type (1 to 3).
            if (possessionItemIcons.Length == 0) { possessionItemIcons = Slots<Image>("possessionItemIcon"); possessionItemCountTexts = Slots<Text>("possessionItemCountText"); totalPriceItemIcons = Slots<Image>("totalPriceItemIcon"); totalPriceItemCountTexts = Slots<Text>("totalPriceItemCountText"); }
        }

        /// <summary>
        /// Creates three new GameObjects named name plus 0, 1 and 2, each carrying a T. They are
        /// parented under this transform without keeping world position, so cost types 1 to 3 map
        /// to slots 0 to 2.
        /// </summary>
        private T[] Slots<T>(string name) where T : Component
        {
            return Enumerable.Range(0, 3).Select(i => { var slot = new GameObject(name + i, typeof(T)).GetComponent<T>(); slot.transform.SetParent(transform, false); return slot; }).ToArray();
        }

        private void SetEventExchangeData(Action initEndEvent = null)
        {
        }

        /// <summary>
        /// Fill callback for InfiniteScroll. An index outside exchangeDataArray hides the recycled
        /// cell; for example, index 15 with 15 rows is hidden.
        /// </summary>
        private void SetExchangeItem(Transform trans, int index)
        {
            if ((index < 0) || (index >= exchangeDataArray.Length))
            {
                trans.gameObject.SetActive(false);
            }
            else
            {
                trans.gameObject.SetActive(true);
                EventExchangeCell cell = trans.GetComponent<EventExchangeCell>();
                // Until the first screenful has finished, each cell gets a completion callback.
                // Once endCount reaches maxCellNumber, later fills skip the callback.
                if (!isLoadedIcon)
                {
                    cell.Initialize(this, exchangeDataArray[index],
                        () =>
                        {
                            endCount++;
                            if (endCount == maxCellNumber)
                            {
                                isLoadedIcon = true;
                            }
                        });
                }
                else
                {
                    cell.Initialize(this, exchangeDataArray[index]);
                }
            }
        }

        /// <summary>
        /// Fills fixed rows, then loads each held-cost icon, and builds the list only after the
        /// last icon callback.
        /// </summary>
        private void SetKariData()
        {
            int maxData = 15;
            exchangeDataArray = new ExchangeData[maxData];
            for (int i = 0; i < maxData; i++)
            {
                int id = 1;
                int exchangeId = 12;
                // i mod 3 picks the cost type and the exchange item id together. For example, i =
                // 4 gives 4 % 3 = 1, so cost type 2 and item 15.
                if (i % 3 == 0)
                {
                    id = 1;
                    exchangeId = 12;
                }
                else if (i % 3 == 1)
                {
                    id = 2;
                    exchangeId = 15;
                }
                else if (i % 3 == 2)
                {
                    id = 3;
                    exchangeId = 18;
                }

                string name = string.Format("ItemName No.{0}",i);
                // Each row gets ProductId i, ItemId 1, ItemType 1, remaining count 10, exchange
                // item type 6, price 100 and the cost type chosen above.
                exchangeDataArray[i] = new ExchangeData(i, 1, 1, name, 10, exchangeId, 6, 100, id);
            }
            possessionCounts = new int[possessionItemIcons.Length];
            totalCosts = new int[totalPriceItemIcons.Length];
            int loadedCount = 0;
            for (int i = 0; i < possessionItemIcons.Length; i++)
            {
                // Slot i shows exchange item 12, 15 or 18 for i equal to 0, 1 or 2, matching the
                // ids paired with cost types 1 to 3 above; any further slot keeps 12.
                int id = 12;
                if (i == 0)
                {
                    id = 12;
                }
                else if (i == 1)
                {
                    id = 15;
                }
                else if (i == 2)
                {
                    id = 18;
                }
                possessionCounts[i] = 2000;
                possessionItemCountTexts[i].text = possessionCounts[i].ToString();
                // A copy of i is captured because the lambda runs after the loop, when the shared
                // loop variable would already equal the slot count.
                int slot = i;
                SetSprite(id, 6, possessionItemIcons[i],
                    ItemManager.Instance.GetIconSize(ItemIconSize.Small), () =>
                    {
                        // loadedCount follows the order in which loads finish; the total slot
                        // uses the loop index so it matches the cost type.
                        totalCosts[slot] = 0;
                        totalPriceItemCountTexts[slot].text = totalCosts[slot].ToString();

                        // The total icon reuses the id just loaded, so it normally comes straight
                        // from iconDictionary.
                        SetSprite(id, 6, totalPriceItemIcons[slot],
                            ItemManager.Instance.GetIconSize(ItemIconSize.Small), null);

                        loadedCount++;
                        // With zero slots the loop never runs, this test is never reached and the
                        // list is not built.
                        if (loadedCount == possessionItemIcons.Length)
                        {
                            //必要アイテムのアイコン読み込みが終わったらリストを作る
                            endCount = 0;
                            // maxCellNumber is the smaller of the row count and the scroll's
                            // instantiated cell count. With 15 rows and 8 cells it is 8; with 20
                            // cells it is 15. This is how many icon callbacks mark the first fill
                            // complete.
                            maxCellNumber = (exchangeDataArray.Length > infiniteScroll.instantateItemCount)? infiniteScroll.instantateItemCount : exchangeDataArray.Length;
                            infiniteScroll.SetScrollRange(exchangeDataArray.Length);
                            infiniteScroll.Initialize(SetExchangeItem, exchangeDataArray.Length);
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Sizes the image, then either assigns the sprite from iconDictionary at once or loads it
        /// by item id. endAction runs in each of these paths, including a failed load, so counters
        /// waiting on it advance.
        /// </summary>
        public void SetSprite(int itemId, int itemType, Image itemImage, Vector2 iconSize,Action endAction = null)
        {
            itemImage.rectTransform.sizeDelta = iconSize;
            if (iconDictionary.ContainsKey(itemId))
            {
                itemImage.sprite = iconDictionary[itemId];
                if (endAction != null)
                {
                    endAction();
                }
            }
            else
            {
                // On a miss the sprite is loaded from AssetPath.ItemImage. Two pending loads of
                // one id can both finish, so the add below is guarded against a duplicate key.
                string itemPath = AssetPath.ItemImage(itemId);
                ItemManager.Instance.LoadResourcesData(itemPath,
                    iconSprite =>
                    {
                        // A failed load clears the sprite and sets the color to white, then still
                        // signals completion.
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
                        if (!iconDictionary.ContainsKey(itemId))
                        {
                            iconDictionary.Add(itemId, iconSprite);
                        }

                        if (endAction != null)
                        {
                            endAction();
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 交換アイテムを追加して必要コストも加算
        /// </summary>
        public void PlusProductInfo(int costType,int cost,int productId)
        {
            
            // Counts one more selection of this product, starting at 1 on its first.
            if (productInfoDic.ContainsKey(productId))
            {
                productInfoDic[productId]++;
            }
            else
            {
                productInfoDic.Add(productId, 1);
            }

            // Cost type is 1-based: cost type 2 with cost 100 adds 100 to totalCosts[1] and
            // updates its text.
            int costIndex = costType-1;
            totalCosts[costIndex] += cost;
            totalPriceItemCountTexts[costIndex].text = totalCosts[costIndex].ToString();

            ExchangeData fliterData = exchangeDataArray.First(x => x.ProductId == productId);
            
            // Stores the count on the row so a cell recycled by the scroll shows it again.
            fliterData.UpdateSelectedNumber(productInfoDic[productId]);
            


            // Disables the button at the first total above its held amount. With 2000 held and
            // price 100, the 21st selection of one cost type makes 2100 and disables it.
            for (int i=0; i<possessionCounts.Length; i++)
            {
                if (totalCosts[i] > possessionCounts[i])
                {
                    exchangeButton.interactable = false;
                    return;
                }
            }

            exchangeButton.interactable = true;
        }

        /// <summary>
        /// 交換アイテムを減らして必要コストを減算する
        /// </summary>
        public void MinusProductInfo(int costType, int cost, int productId)
        {
            
            // Expects productId to be in productInfoDic; the cell calls this only when its count
            // is above 0.
            int costIndex = costType - 1;
            totalCosts[costIndex] -= cost;
            totalPriceItemCountTexts[costIndex].text = totalCosts[costIndex].ToString();
            productInfoDic[productId]--;

            ExchangeData fliterData = exchangeDataArray.First(x => x.ProductId == productId);
            fliterData.UpdateSelectedNumber(productInfoDic[productId]);

            // Removing the entry at zero keeps Count and the click listing limited to products
            // still selected.
            if (productInfoDic[productId] <= 0)
            {
                productInfoDic.Remove(productId);
            }

            // Enabled when any product remains selected and every total is within what is held.
            bool withinHeld = true;
            for (int i = 0; i < possessionCounts.Length; i++)
            {
                if (totalCosts[i] > possessionCounts[i])
                {
                    withinHeld = false;
                }
            }
            exchangeButton.interactable = (productInfoDic.Count > 0) && withinHeld;
        }

        // 交換アイテムを確認するための処理
        private void OnClickExchangeButton(Unit _)
        {
            // Collects the row of each selected product. Dictionary order is not defined, so the
            // list is sorted by ProductId before logging the name and count, such as "ItemName
            // No.3 : x2".
            List<ExchangeData> exchangeItemIDs = new List<ExchangeData>();

            if (productInfoDic.Count > 0)
            {
                foreach (var productkey in productInfoDic.Keys)
                {
                    ExchangeData fliterData = exchangeDataArray.First(y => y.ProductId == productkey);
                    exchangeItemIDs.Add(fliterData);
                }

                List<ExchangeData> sortedID = exchangeItemIDs.OrderBy(x => x.ProductId).ToList();
                for (int i = 0; i < sortedID.Count; i++)
                {
                    Debug.Log(string.Format("{0} : x{1}", sortedID[i].ItemName, productInfoDic[sortedID[i].ProductId]));
                }
            }
        }

    }
}
