using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Text;
using UniRx;
using com.adjust.sdk;
using ValdeNor.UI;
using ValdeNor.Scene;
using ValdeNor.LocalizeText;
using ValdeNor.Menu;
using VELBEVEX;
using VELBEVEX.Network;
using ValdeNor.User;
using Game.Require;
using PribeDex;

namespace ValdeNor.Menu
{
    /// <summary>
    /// ショップシーン
    /// </summary>
    public partial class Shop : MenuChildScene
    {
        /// <summary>タイムアウトまで待つ時間</summary>
        const int timeoutCount = 10;
        /// <summary>エラーコード：billingエラーコード（ユーザーキャンセル）</summary>
        const int errorCodeUserCanceled = -1005;

        /// <summary>タイトルテキスト</summary>
        [SerializeField]
        private Text titleText = default;

        /// <summary>スタートグルート</summary>
        [SerializeField]
        private Toggle starToggle = default;

        /// <summary>アイテムグルート</summary>
        [SerializeField]
        private Toggle itemToggle = default;

        /// <summary>イベントトグル</summary>
        [SerializeField]
        private Toggle eventToggle = default;

        /// <summary>購入処理完了ボタン</summary>
        [SerializeField]
        private Button buyCompleteButton = default;

        /// <summary>購入履歴ボタン</summary>
        [SerializeField]
        private Button buyHistoryButton = default;

        /// <summary>無償星数テキスト</summary>
        [SerializeField]
        private Text freeStarText = default;

        /// <summary>有償星数テキスト</summary>
        [SerializeField]
        private Text paidStarText = default;

        /// <summary>スクロールビュー</summary>
        [SerializeField]
        private GameObject scrollViewObj = default;

        /// <summary>イベント関連の導線ページ</summary>
        [SerializeField]
        private GameObject eventRelationObj = default;

        /// <summary>並び替え</summary>
        [SerializeField]
        private Button sortButton = default;

        /// <summary>各種規約ボタン</summary>
        [SerializeField]
        private Button termsButton = default;

        /// <summary>無限スクロールコンポーネント</summary>
        [SerializeField]
        private InfiniteScroll infiniteScroll = default;

        /// <summary>ショップソートポップアップ</summary>
        [SerializeField]
        private ShopSortPopup shopSortPopupPrefab = default;

        /// <summary>各種規約ポップアップ</summary>
        [SerializeField]
        private VariousTermsPopup variousTermsPopupPrefab = default;

        /// <summary>購入履歴ポップアップ</summary>
        [SerializeField]
        private ShopHistoryPopup shopHistoryPopupPrefab = default;

        /// <summary>年齢確認ポップアップ</summary>
        [SerializeField]
        private AgeVerificationPopup ageVerificationPopupPrefab = default;

        /// <summary>購入完了ポップアップ</summary>
        [SerializeField]
        private PurchaseCompletedPopup purchaseCompletedPopupPrefab = default;

        /// <summary>数量不足確認ポップアップ</summary>
        [SerializeField]
        private NotEnoughConfirmationPopup notEnoughConfirmaitionPopupPrefab = default;

        /// <summary>購入確認ポップアップ</summary>
        [SerializeField]
        private PurchaseCheckPopup purchaseCheckPopupPrefab = default;

        /// <summary>パック購入完了ポップアップ</summary>
        [SerializeField]
        private PackPurchaseCompletedPopup packPurchaseCompletedPopupPrefab = default;

        /// <summary>アイテム購入完了ポップアップ</summary>
        [SerializeField]
        private PurchaseCompletedPopup itemSinglePurchasePopupPrefab = default;

        /// <summary>ショップのアイテム一覧</summary>
        private ShopItemList.ResponseBody.BasicData.ItemShopData[] itemShopArray;

        /// <summary>ショップの商品一覧</summary>
        private ShopProductList.ResponseBody.BasicData.ProductShopData[] productShopArray;

        /// <summary>ストアの商品情報リスト</summary>
        private List<PribeDex.ProductInfo> productInfosList = new List<PribeDex.ProductInfo>();

        /// <summary>
        /// Product IDs in the same order as productShopArray, rebuilt by SetStoreInfo and handed to
        /// the store detail lookup, so index i here matches index i of the shop list.
        /// </summary>
        private string[] productIDArray;
        /// <summary>
        /// Set to false at the start of SetStoreInfo and back to true when the store lookup ends,
        /// on success or failure. The observer in ProgressAfterCheck reacts to each false-to-true
        /// change. When IsPurchaseValid is false, SetGoogleStoreInfo sets nothing, so this stays
        /// false.
        /// </summary>
        private bool getStoreInfo;
        /// <summary>
        /// True only when the billing plugin reports it can make payments and BasicConfig allows
        /// purchases; Init may flip it to true later while polling.
        /// </summary>
        private bool isPurchaseReady;
        /// <summary>
        /// Starts true and is cleared by the first ClickedStarToggle call. While true, the
        /// getStoreInfo observer does its one-time UI setup, and the list-update methods build the
        /// scroll instead of refreshing it.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// Counts cells that reported their icon as loaded, shared by the item and product
        /// callbacks. The tab toggles reset it to 0 so the count starts over for the new list.
        /// </summary>
        private int endCount;
        /// <summary>
        /// Number of cell reports needed before a list counts as loaded: the smaller of the list
        /// length and infiniteScroll.instantateItemCount. For example, 30 products with 12 pooled
        /// cells gives 12; 5 products gives 5.
        /// </summary>
        private int maxCellNumber;
        /// <summary>
        /// Set when endCount reaches maxCellNumber for the item list; observers then reactivate the
        /// scroll view and, on the item-tab entry path, call base.Init.
        /// </summary>
        private bool isItemIconLoaded;
        /// <summary>
        /// Product-list counterpart of isItemIconLoaded; the failure branch of the getStoreInfo
        /// observer also forces it to true so setup can finish with no cells.
        /// </summary>
        private bool isProductIconLoaded;
        /// <summary>
        /// Set by ShowNotFoundProductListPopup when store details could not be fetched; while true,
        /// the star list is not built and later tab switches skip refreshing it.
        /// </summary>
        private bool isNotFoundProductList;
        private IDisposable timerDisposable;
        
        /// <summary>初回アイテムタブに遷移したか</summary>
        private bool isFirstTransitItemTab;
        
        /// <summary>パック詳細情報リスト</summary>
        private ShopItemExchange.ResponseBody.BasicData.PackInfoData[] packInfoArray;

        /// <summary>
        /// Public int-keyed sprite caches, presumably read by cells that receive this Shop
        /// instance; both are cleared at the start of ProgressAfterCheck.
        /// </summary>
        public Dictionary<int, Sprite> iconDictionary = new Dictionary<int, Sprite>();
        public Dictionary<int, Sprite> starIconDictionary = new Dictionary<int, Sprite>();

        #region 初期化イベント

        /// <summary>
        /// Decides whether store purchases are possible and then hands off to ProgressAfterCheck
        /// with initEndEvent, which passes it to base.Init once icons have loaded.
        /// </summary>
        public override void Init(System.Action initEndEvent = null)
        {
            isPurchaseReady = AndroidIAB.canMakePayment();

            // Purchases count as ready only if the plugin says so and the config allows them; with
            // purchases disabled in config this is false and no polling starts.
            isPurchaseReady = isPurchaseReady && BasicConfig.Instance.IsPurchaseValid;
            
            if (!isPurchaseReady && BasicConfig.Instance.IsPurchaseValid)
            {
                // Polls once a second while purchases are allowed but not ready. Interval emits 0,
                // 1, 2 and so on. If canMakePayment turns true on tick x=2, the x=3 tick fails
                // TakeWhile and the stream completes. If it never turns true, ticks 0 to 9 check
                // and tick 10 ends it.
                Observable.Interval(TimeSpan.FromSeconds(1))
                    .TakeWhile(x =>
                    {
                        return x < timeoutCount && isPurchaseReady == false;
                    })
                    .Subscribe(x =>
                    {
                        if (AndroidIAB.canMakePayment())
                        {
                            isPurchaseReady = true;
                            return;
                        }
                    },
                    () =>
                    {
                        // Runs on completion whether or not billing became ready, so the shop
                        // still opens; isPurchaseReady tells later steps which case happened.
                        ProgressAfterCheck(initEndEvent);
                    })
                    .AddTo(this);
            }
            else
            {
                // Reached when billing is already ready or purchases are disabled in config; no
                // waiting is needed in either case.
                ProgressAfterCheck(initEndEvent);
            }
        }

        #endregion

        private void ProgressAfterCheck(System.Action _initEndEvent = null)
        {
            //辞書クリア
            iconDictionary.Clear();
            // Cleared on each entry so sprites kept from an earlier run of this scene are not
            // reused.
            starIconDictionary.Clear();

            //このシーンに遷移した時に、アイテムタブから遷移されたデータを見ているか
            bool selectItemTab = false;

            //シーンデータを見ているか
            if (this.SceneData != null)
            {
                // Only ShopSceneData carries the tab choice; any other scene data leaves
                // selectItemTab false and the star tab path runs.
                if (this.SceneData is ShopSceneData sceneData)
                {
                    selectItemTab = sceneData.IsSelectItemTab;

                    //アイテムタブから遷移してきた初回
                    isFirstTransitItemTab = true;
                }
            }

            // Item-tab entry: the star product list is not requested here, so base.Init waits on
            // isItemIconLoaded instead of the product icons.
            if (selectItemTab)
            {
                // Without billing, the not-found popup also sets isNotFoundProductList, and the
                // pending-purchase button is hidden because no store purchases can be resumed.
                if (!isPurchaseReady)
                {
                    ShowNotFoundProductListPopup();
                    buyCompleteButton.gameObject.SetActive(false);
                }
                
                SetUIs();
                //アイテムタブと、アイテム一覧を表示する
                itemToggle.isOn = true;

                //スクロールビュー非アクティブを、2種類のIconがロードされたら解除する。
                this.ObserveEveryValueChanged(__ => this.isItemIconLoaded)
                    .Where(__flag => __flag)
                    .Subscribe(___ =>
                    {
                        scrollViewObj.SetActive(true);
                        // On this path base.Init is called from the item icon observer; the
                        // product icon observer below only re-shows the scroll view.
                        base.Init(_initEndEvent);
                    })
                    .AddTo(this);
                
                this.ObserveEveryValueChanged(__ => this.isProductIconLoaded)
                    .Where(__flag => __flag)
                    .Subscribe(___ =>
                    {
                        scrollViewObj.SetActive(true);
                    })
                    .AddTo(this);
            }
            else
            {
                //商品を更新する
                ProductListUpdate();
            }

            //作成の終了
            var isCreateListFirst = false;

            //情報取得の更新を監視
            this.ObserveEveryValueChanged(_ => this.getStoreInfo)
                .Where(_flag => _flag)
                .Subscribe(_ =>
                {
                    //初回はUIをセットする処理に入る
                    if (this.isFirst)
                    {
                        // The first time store info arrives, the UI is set up and the title
                        // switches to the star purchase text.
                        SetUIs();

                        //タイトルを「スター購入」する
                        this.titleText.text = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchase);
                        
                        //たたされた時にアイテム画像も読み込めているならば消してセットアップ処理を開始する。
                        this.ObserveEveryValueChanged(__ => this.isProductIconLoaded)
                            .Where(__flag => __flag)
                            .Subscribe(___ =>
                            {
                                scrollViewObj.SetActive(true);
                                // On the star-tab path base.Init waits for the product icons.
                                // Without Take(1), this would run again on any later false-to-true
                                // change of isProductIconLoaded.
                                base.Init(_initEndEvent);
                            })
                            .AddTo(this);
                        
                        // Take(1) ends this subscription after the first time the item icons load,
                        // so later item-tab loads do not reach it.
                        this.ObserveEveryValueChanged(__ => this.isItemIconLoaded)
                            .Where(__flag => __flag)
                            .Take(1)
                            .Subscribe(___ =>
                            {
                                scrollViewObj.SetActive(true);
                            })
                            .AddTo(this);

                        // On first open, checks the store for purchases not yet registered with
                        // the server and offers to resume them. The empty error handler is enough
                        // because PurchaseIncompleteNumber already shows the back-to-home popup on
                        // failure.
                        this.PurchaseIncompleteNumber()
                            .Subscribe(num =>
                            {
                                //未処理の購入があればポップアップを表示する
                                if (num > 0)
                                {
                                    this.ShowPurchaseIncompletePopup();
                                }
                            },
                            ex =>
                            {
                            })
                            .AddTo(this);
                    }

                    //ネットワークエラーの場合は生成の終了、アイテム画像の読み込み終了フラグを立てて、次の処理を行わない
                    if (!this.isNotFoundProductList)
                    {
                        //裏側でストア情報の取得に成功している場合は、一度だけリストの作成を行う
                        //２回目以降、すでにスクロールビューがアクティブになっていて、グリッドのサイズ更新されている状態で作ろうとして、アイテムがズレるから。
                        if (!isCreateListFirst)
                        {
                            // The flag is set before building, so a second getStoreInfo change
                            // cannot rebuild a list whose grid is already laid out.
                            isCreateListFirst = true;
                            
                            //すでにスクロールビューはできていて、今から作成するため、生成できる限界いっぱい作成する
                            this.maxCellNumber = IsInfiniteOver(this.productShopArray.Length) ? this.infiniteScroll.instantateItemCount : this.productShopArray.Length;
                            
                            // The scroll range is set before Initialize so the pool knows the full
                            // length; SetShopProduct then fills each cell by index.
                            this.infiniteScroll.SetScrollRange(this.productShopArray.Length);
                            this.infiniteScroll.Initialize(SetShopProduct, this.productShopArray.Length);
                        }
                    }
                    else
                    {
                        // The store lookup failed, so the pending-purchase button is hidden and
                        // isProductIconLoaded is forced true. The observers then show the scroll
                        // view and call base.Init even though no cell will report.
                        this.buyCompleteButton.gameObject.SetActive(false);
                        
                        isProductIconLoaded = true;
                    }
                })
                .AddTo(this.gameObject);
        }

        #region スクロール処理

        /// <summary>
        /// スクロールビューの中身の描画
        /// </summary>
        /// <param name="trans">Cell</param>
        /// <param name="index">特殊だけど、コンテンツにInfiniteScroll.csをつけて、ループスクロールをさせていて、SetItemに非同期でindex持たせて要素を変化させている</param>
        private void SetShopItem(Transform trans, int index)
        {
            //UniRxで非同期に処理をしているから、作った数以上の親要素がスクロールをしている場合は参照できないので、回避している。
            //スクロールをさせている親要素も、初めははみ出た数分を映すので、アクティブオフ
            if (index < 0 || index >= this.itemShopArray.Length)
            {
                // Pooled cells can hold indexes outside the list; for example 4 items with 6 cells
                // leaves indexes 4 and 5, which are hidden rather than read past the array end.
                trans.gameObject.SetActive(false);
                return;
            }

            trans.gameObject.SetActive(true);
            ShopCell cell = trans.GetComponent<ShopCell>();
            // Only handed to the cell before loading completes. It raises endCount and sets
            // isItemIconLoaded when the count reaches maxCellNumber, which releases the observers
            // in ProgressAfterCheck.
            var appearedItem = new Action(() =>
            {
                endCount++;
                if (endCount == maxCellNumber)
                {
                    isItemIconLoaded = true;
                }
            });
            if (this.itemShopArray.Length > 0)
            {
                if (!this.isItemIconLoaded)
                {
                    // Before the first full load each cell gets the counting callback; afterwards
                    // null is passed so scrolling does not keep raising endCount.
                    cell.Initialize(this.itemShopArray[index], this, appearedItem);
                }
                else
                {
                    //生成後は読み込み完了処理しなくていいからアクションを渡さない
                    cell.Initialize(this.itemShopArray[index], this, null);
                }
            }
        }

        /// <summary>
        /// スクロールビューの中身の描画
        /// </summary>
        /// <param name="trans">Cell</param>
        /// <param name="index">特殊だけど、コンテンツにInfiniteScroll.csをつけて、ループスクロールをさせていて、SetItemに非同期でindex持たせて要素を変化させている</param>
        private void SetShopProduct(Transform trans, int index)
        {
            //UniRxで非同期に処理をしているから、作った数以上の親要素がスクロールをしている場合は参照できないので、回避している。
            //スクロールをさせている親要素も、初めははみ出た数分を映すので、アクティブオフ
            if (index < 0 || index >= this.productShopArray.Length)
            {
                // Same bounds guard as SetShopItem, against productShopArray.
                trans.gameObject.SetActive(false);
                return;
            }
            
            trans.gameObject.SetActive(true);
            ShopCell cell = trans.GetComponent<ShopCell>();

            if (this.productShopArray.Length > 0)
            {
                // productInfosList[index] is paired with productShopArray[index], so the store
                // details must have arrived in productIDArray order with at least as many entries
                // as the shop list.
                if (this.productInfosList != null && this.productInfosList.Count > 0)
                {
                    if (!this.isProductIconLoaded)
                    {
                        cell.Initialize(this.productShopArray[index], this, this.productInfosList[index], LoadedIconAction);
                    }
                    else
                    {
                        //生成後は読み込み完了処理しなくていいからアクションを渡さない
                        cell.Initialize(this.productShopArray[index], this, this.productInfosList[index], null);
                    }
                }
                else
                {
                    // With no store details, cells are filled without product info only when
                    // purchases are disabled in config; with purchases enabled the cell is shown
                    // but not initialized here.
                    if (!BasicConfig.Instance.IsPurchaseValid)
                    {
                        if (!this.isProductIconLoaded)
                        {
                            cell.Initialize(this.productShopArray[index], this, null, LoadedIconAction);
                        }
                        else
                        {
                            //生成後は読み込み完了処理しなくていいからアクションを渡さない
                            cell.Initialize(this.productShopArray[index], this, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ショップアイテム（星以外）の情報を読み込んだ時に、最後の画像ならば、読み込み完了フラグを立てる
        /// </summary>
        private void LoadedIconAction()
        {
            // Product-list counterpart of the item callback in SetShopItem. It shares endCount
            // with it, which is why the tab toggles reset endCount before loading a list.
            endCount++;
            
            if (endCount == this.maxCellNumber)
            {
                this.isProductIconLoaded = true;
            }
        }
        
        #endregion

        #region ネットワーク処理

        /// <summary>
        /// ショップアイテム情報更新
        /// </summary>
        private void ItemListUpdate()
        {
            // Fetches the item exchange list and the player's star counts. The completion handler
            // runs only after a successful response, so on error the previous itemShopArray and
            // scroll stay as they were.
            var itemList = new VELBEVEX.Network.ShopItemList();
            itemList.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    //ユーザー情報
                    this.freeStarText.text = nwData.ResponseData.UserData.FreeStarValue.ToString();
                    this.paidStarText.text = nwData.ResponseData.UserData.PaidStarValue.ToString();
                    // The server's free and paid counts are written to UserMaster as well as to
                    // the labels, so other code reading UserData sees the same values.
                    UserMaster.UserData.SetStarValue(nwData.ResponseData.UserData.FreeStarValue, nwData.ResponseData.UserData.PaidStarValue);
                    this.MenuController.CommonParamsControl.ActiveStarValue(true);

                    //イベントトグル
                    this.eventToggle.interactable = nwData.ResponseData.IsEventActive;

                    //ショップアイテム情報
                    this.itemShopArray = new ShopItemList.ResponseBody.BasicData.ItemShopData[nwData.ResponseData.ItemShopList.Length];
                    // Copied into a fresh array of the same length so the scroll callbacks read
                    // the array this request produced.
                    nwData.ResponseData.ItemShopList.CopyTo(this.itemShopArray, 0);
                },
                () =>
                {
                    // Computed before the list is built so SetShopItem's counting callback has its
                    // target; e.g. 3 items with 10 pooled cells needs 3 reports.
                    this.maxCellNumber = IsInfiniteOver(this.itemShopArray.Length) ? this.infiniteScroll.instantateItemCount : this.itemShopArray.Length;
                    
                    // An existing scroll is refreshed in place only after the first display,
                    // outside the first item-tab entry, and when store info did not fail.
                    // Otherwise the scroll view is activated and built fresh with its range set
                    // first.
                    if (!this.isNotFoundProductList && !this.isFirst && !this.isFirstTransitItemTab)
                    {
                        this.infiniteScroll.UpdateItemData(SetShopItem, this.itemShopArray.Length);
                    }
                    else
                    {
                        this.scrollViewObj.SetActive(true);

                        this.infiniteScroll.SetScrollRange(this.itemShopArray.Length);
                        this.infiniteScroll.Initialize(SetShopItem, this.itemShopArray.Length);
                    }

                    //星グルートを有効にする
                    this.starToggle.interactable = true;
                })
                .AddTo(this);
        }

        /// <summary>
        /// 商品一覧更新
        /// </summary>
        private void ProductListUpdate()
        {
            // Fetches the star product list and star counts, then always moves on to SetStoreInfo,
            // which is what eventually sets getStoreInfo for the ProgressAfterCheck observer.
            var productList = new VELBEVEX.Network.ShopProductList();
            productList.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    //ユーザー情報
                    this.freeStarText.text = nwData.ResponseData.UserData.FreeStarValue.ToString();
                    this.paidStarText.text = nwData.ResponseData.UserData.PaidStarValue.ToString();
                    UserMaster.UserData.SetStarValue(nwData.ResponseData.UserData.FreeStarValue, nwData.ResponseData.UserData.PaidStarValue);
                    this.MenuController.CommonParamsControl.ActiveStarValue(true);

                    //イベントトグル
                    this.eventToggle.interactable = nwData.ResponseData.IsEventActive;

                    this.productShopArray = new ShopProductList.ResponseBody.BasicData.ProductShopData[nwData.ResponseData.ProductShopList.Length];
                    nwData.ResponseData.ProductShopList.CopyTo(productShopArray, 0);
                },
                () =>
                {
                    // On the first load the getStoreInfo observer builds the list. Later loads
                    // refresh the scroll now, unless the store lookup failed and there is nothing
                    // to pair with.
                    if (!this.isFirst && !this.isNotFoundProductList)
                    {
                        //スクロールビューを再描画する
                        this.infiniteScroll.UpdateItemData(SetShopProduct, this.productShopArray.Length);    
                    }

                    //ストア情報を取得する
                    SetStoreInfo();
                })
                .AddTo(this);
        }

        /// <summary>
        /// ストア情報を読み込む
        /// </summary>
        private void SetStoreInfo()
        {
            // Reset first so the true set after the lookup is a change that
            // ObserveEveryValueChanged can detect; the list is cleared so details are not appended
            // twice.
            this.getStoreInfo = false;
            this.productInfosList.Clear();

            //ショップ情報からプロダクトIDの配列を作る
            this.productIDArray = new string[this.productShopArray.Length];
            // The IDs keep the shop list's order; SetShopProduct relies on this when it pairs both
            // lists by index.
            for (int i = 0; i < this.productShopArray.Length; i++)
            {
                this.productIDArray[i] = productShopArray[i].ProductId;
            }

            SetGoogleStoreInfo();
        }

        /// <summary>
        /// ストア情報を読み込む（Apple）
        /// </summary>
        private void SetAppleStoreInfo()
        {
        }

        /// <summary>
        /// ストア情報を読み込む（Google）
        /// </summary>
        private void SetGoogleStoreInfo()
        {
            // Three cases: billing ready means querying the store; purchases allowed but not ready
            // means reporting failure at once; purchases disabled means no lookup at all.
            if (BasicConfig.Instance.IsPurchaseValid && isPurchaseReady)
            {
                AndroidIAB.getItemDetails(this.productIDArray, (result, productInfos) =>
                {
                    if (result.isSuccess())
                    {
                        foreach (var productInfo in productInfos)
                        {
                            this.productInfosList.Add(productInfo);
                        }
                        // On success every returned product info is kept, the item tab is enabled
                        // and getStoreInfo releases the observer.
                        this.getStoreInfo = true;
                        itemToggle.interactable = true;
                    }
                    else
                    {
                        //ストア情報取得失敗
                        this.ShowNotFoundProductListPopup();
                        // On failure the popup sets isNotFoundProductList before getStoreInfo
                        // turns true, so the observer takes its failure branch and does not build
                        // a list without store details.
                        this.getStoreInfo = true;
                        itemToggle.interactable = true;
                    }
                });
            }
            else if (BasicConfig.Instance.IsPurchaseValid && !isPurchaseReady)
            {
                // Same outcome as a failed lookup, reached without asking the store because
                // billing never became ready.
                this.ShowNotFoundProductListPopup();
                this.getStoreInfo = true;
                itemToggle.interactable = true;
            }
        }

        /// <summary>
        /// 購入処理の前にチェック
        /// </summary>
        /// <param name="ageType"></param>
        /// <param name="productId"></param>
        /// <param name="currencyCode"></param>
        /// <param name="price"></param>
        public void PurchasePendingConfirmation(int ageType, string productId, string currencyCode, float price, PribeDex.ProductInfo productInfo)
        {
            // The raycast block blocks input for the whole purchase flow; each branch ends in a
            // popup or an error handler that hides it again.
            this.MenuController.ShowRaycastBlock();
            
            this.PurchaseIncompleteNumber()
                .Subscribe(num =>
                ///現在の処理中の数が０以上ならポップアップを出して
                {
                    // Any store purchase not yet registered must be resolved first, so the player
                    // is offered the resume flow instead of a new purchase.
                    if (num > 0)
                    {
                        this.ShowPurchaseIncompletePopup();
                    }
                    ///０以下ならば、購入可能状態のため購入処理へ進む。
                    else
                    {
                        this.PurchaseCheck(ageType, productId, currencyCode, price, productInfo);
                    }
                },
                ex =>
                {
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 購入チェック
        /// </summary>
        private void PurchaseCheck(int ageType, string productId, string currencyCode, float price, PribeDex.ProductInfo productInfo)
        {
            // Asks the server whether this purchase may go ahead, sending the age type, product,
            // currency, price and device locale.
            var shopPurchaseCheck = new VELBEVEX.Network.ShopPurchaseCheck(ageType, productId, currencyCode, price, PluginManager.GetLocale());
            shopPurchaseCheck.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    //購入処理をここから開始
                    if (nwData.ResponseData.CheckType == 1)
                    {
                        //ストアの購入処理へ
                        this.StorePurchase(productId, productInfo, nwData.ResponseData.Nonce);
                    }
                    else if (nwData.ResponseData.CheckType == 2)
                    {
                        //年齢確認へ
                        this.ShowAgeVerificationPopup(productId, currencyCode, price, productInfo);
                    }
                    else if (nwData.ResponseData.CheckType == 3)
                    {
                        //購入できない旨をユーザーに伝える
                        var popup = PopupManager.Instance.CreateDefaultDialog();
                        popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.OverLimit),
                                           ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.OverLimitDescription),
                                           ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                            .Subscribe(x => { },
                            () =>
                            {
                                this.MenuController.HideRaycastBlock();
                            })
                            .AddTo(this);
                    }
                },
                ex =>
                {
                    //100番台はメッセージ表示、200番台は共通エラー表示
                    if (ex is NetworkException)
                    {
                        var exception = ex as NetworkException;
                        string title = string.Empty;
                        string message = string.Empty;
                        //購入上限エラー
                        if (exception.ErrorCode == 107)
                        {
                            title = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchaseUpperLimit);
                            message = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchaseUpperLimitMessage);
                        }
                        //所持上限エラー
                        else if (exception.ErrorCode == 108)
                        {
                            title = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPossessionLimit);
                            message = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPossessionLimitMessage);
                        }
                        else if ((exception.ErrorCode == 103) || (exception.ErrorCode == 105) || (exception.ErrorCode == 104))
                        {
                            title = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError);
                            var code = string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopErrorCode), exception.ErrorCode);
                            message = string.Format("{0}\n{1}", exception.Message, code);
                        }
                        else
                        {
                            var code = string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopErrorCode), exception.ErrorCode);
                            message = string.Format("{0}\n{1}\n{2}", ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError), exception.Message, code);
                        }

                        var popup = PopupManager.Instance.CreateDefaultDialog();
                        popup.OpenYes(title, message, ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                            .Subscribe(x => { })
                            .AddTo(this);
                    }
                    // Runs for every error, NetworkException or not, so input is released even
                    // while the error popup is still open.
                    this.MenuController.HideRaycastBlock();
                },
                () =>
                {
                })
                .AddTo(this);
        }

        /// <summary>
        /// 年齢確認ポップアップの表示
        /// </summary>
        public void ShowAgeVerificationPopup(string productId, string currencyCode, float price, PribeDex.ProductInfo productInfo)
        {
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.ageVerificationPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            // The custom dialog is a PopupAnimatorCustom that wraps the age popup; the wrapper's
            // gameObject is what gets destroyed when the popup completes.
            var confirmationPopup = popupAnimatorCustom.Popup as AgeVerificationPopup;

            confirmationPopup.Open(false).Subscribe(x =>
            {
                //0で戻るボタンを押してもらいたい
                if (x == 0)
                {
                    // 0 is the back button and cancels the purchase. Any other value is used as
                    // the age type, and PurchaseCheck runs again with it.
                    this.ShowCancelPurchasePopup();
                }
                else
                {
                    this.PurchaseCheck(x, productId, currencyCode, price, productInfo);
                }
            },
            ex =>
            {
                this.MenuController.HideRaycastBlock();
            }, 
            () =>
            {
                Destroy(popupAnimatorCustom.gameObject);
            })
            .AddTo(this);
        }

        /// <summary>
        /// ストアの購入処理
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="productInfo"></param>
        /// <param name="nonce"></param>
        private void StorePurchase(string productId, PribeDex.ProductInfo productInfo, string nonce)
        {
            //textをUTF8にエンコードする
            var encoding = new UTF8Encoding();
            //SHA1CryptoServiceProviderのインスタンスを作成する
            var crypto = new SHA1CryptoServiceProvider();
            //データをハッシュ値を求める
            //文字列をbyte型配列に変換する
            byte[] bs = encoding.GetBytes(UserMaster.UserSaveData.PlayerId);
            //byte型配列変換
            byte[] hashBytes = crypto.ComputeHash(bs);

            //bufferを宣言する
            var buffer = string.Empty;
            //ハッシュ値を16進表示する
            foreach (byte b in hashBytes)
            {
                // SHA-1 of the UTF-8 player ID gives 20 bytes, each written as two lowercase hex
                // digits by "{0,0:x2}", so byte 10 becomes "0a" and 255 becomes "ff", making a
                // 40-character string that goes to the store with the nonce.
                buffer += string.Format("{0,0:x2}", b);
            }

            // buyItem's return value says whether the purchase could start; the callback later
            // either registers a successful purchase with the server or sorts out the failure by
            // its result code.
            var isCanMakePayment = AndroidIAB.buyItem(productInfo, nonce, buffer, (result, purchase) =>
            {
                if (result.isSuccess())
                {
                    this.ShowStoreCompletedPopup(productId, purchase.getReceipt(), purchase);
                }
                else
                {
                    this.PurchaseCancelDicision(result.code);
                }
            });

            // A false return means the store refused to start the purchase, so the billing
            // limitation popup is shown; it also hides the raycast block.
            if (!isCanMakePayment)
            {
                this.ShowBillingLimitationPopup();
            }
        }

        /// <summary>
        /// ストア処理完了時の行動
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="receipt"></param>
        private void ShowStoreCompletedPopup(string productId, string receipt, PribeDex.Purchase purchase)
        {
            int totalStar = 0;
            int beforeStar = 0;
            string productName = string.Empty;
            string bonusName = string.Empty;
            int bonusCount = 0;
            int bonusId = 0;
            // Registers the store receipt with the server, together with the Adjust advertising ID
            // and the IDFV plugin value; the result popup needs values from both the response and
            // the completion handler.
            var shopPurchaseBuy = new ShopPurchaseBuy(productId, receipt, Adjust.getAdid(), IdfvPlugin.GetIdfv());
            shopPurchaseBuy.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    // Total after purchase is free plus paid stars, e.g. 100 free and 50 paid
                    // gives 150, shown next to PreviousCount as the before value.
                    totalStar = nwData.ResponseData.UserData.FreeStarValue + nwData.ResponseData.UserData.PaidStarValue;///購入後の数

                    beforeStar = nwData.ResponseData.PreviousCount;///購入前の数

                    productName = nwData.ResponseData.ProductName;///商品名

                    //ボーナス情報の格納
                    if (nwData.ResponseData.BonusInfo != null)
                    {
                        // Bonus fields are filled only when bonus info exists and has a non-empty
                        // name; otherwise they stay "", 0 and 0.
                        if (!string.IsNullOrEmpty(nwData.ResponseData.BonusInfo.ItemName))
                        {
                            bonusName = nwData.ResponseData.BonusInfo.ItemName;
                            bonusCount = nwData.ResponseData.BonusInfo.ItemCount;
                            bonusId = nwData.ResponseData.BonusInfo.ItemId;
                        }
                    }
                },
                ex =>
                {
                    var exception = ex as NetworkException;

                    string title = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError);
                    string code = string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopErrorCode), exception.ErrorCode);
                    string message = "{0}\n{1}";

                    var isConsumeFlag = true;
                    
                    // 102 replaces the title and message with the payment-completed texts. 101 and
                    // 106 show the server message over the code line. Any other code shows three
                    // lines: the store error text, the message and the code.
                    if (exception.ErrorCode == 102)
                    {
                        title = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StoreMessageTitle);
                        message = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StorePaymentCompletedMessage);
                    }
                    else if (exception.ErrorCode == 101 || exception.ErrorCode == 106)
                    {
                        message = string.Format(message, exception.Message, code);
                    }
                    else
                    {
                        message = string.Format("{0}\n{1}\n{2}", ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError), exception.Message, code);
                    }

                    if (isConsumeFlag)
                    {
                        // The store purchase is consumed even when registration failed; the error
                        // popup appears only after consumption succeeds, and a failed consumption
                        // goes to StoreConnectionFailed and the Home scene.
                        AndroidIAB.consumeItem(purchase, (consumeResult, consumePurchase) =>
                        {
                            if (consumeResult.isSuccess())
                            {
                                this.ShowPurchaseErrorPopup(title, message);
                            }
                            else
                            {
                                this.StoreConnectionFailed(consumeResult.code);
                                return;
                            }
                        });    
                    }
                    else
                    {
                        this.MenuController.HideRaycastBlock();
                    }
                },
                () =>
                {
                    // After successful registration the store purchase is consumed before any
                    // result is shown; a failed consumption takes the player to Home instead of
                    // the completion popup.
                    AndroidIAB.consumeItem(purchase, (consumeResult, consumePurchase) =>
                    {
                        if (consumeResult.isSuccess())
                        {
                            var popupObj = PopupManager.Instance.CreateCustomDialog(this.purchaseCompletedPopupPrefab);
                            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
                            var purchaseCompletedPopup = popupAnimatorCustom.Popup as PurchaseCompletedPopup;

                            // ContinueWith waits for Initialize before opening, so the popup opens
                            // with the totals, previous count and bonus already set.
                            purchaseCompletedPopup.Initialize(productName, totalStar, beforeStar, bonusName, bonusCount, bonusId)
                                .ContinueWith(_ => purchaseCompletedPopup.Open(false))
                                .Subscribe(x =>
                                {
                                },
                                () =>
                                {
                                    this.MenuController.HideRaycastBlock();

                                    //トータルの数を更新
                                    this.ProductListUpdate();
                                    
                                    Destroy(popupAnimatorCustom.gameObject);
                                })
                                .AddTo(this);
                        }
                        else
                        {
                            this.StoreConnectionFailed(consumeResult.code);
                            return;
                        }
                    });
                })
                .AddTo(this);
        }

        /// <summary>
        /// 購入キャンセルされたポップアップ
        /// </summary>
        private void ShowCancelPurchasePopup()
        {
            // Ends a cancelled or backed-out purchase, hiding the raycast block when the player
            // closes the dialog.
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchase),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.PurchaseCancelDescription),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Close))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 足りていないポップアップ表示
        /// </summary>
        public void ShowNotEnoughStarPopup(string name, int needCount)
        {
            // StarSum from UserMaster is shown as the current amount next to the needed count; any
            // button result switches to the star tab, and the popup is destroyed when it
            // completes.
            int CountAmount = UserMaster.UserData.StarSum;
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.notEnoughConfirmaitionPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            var expansionConfirmationPopup = popupAnimatorCustom.Popup as NotEnoughConfirmationPopup;

            expansionConfirmationPopup.Initialize(name, needCount, CountAmount).Open(false)
                .Subscribe(_ =>
                {
                    this.starToggle.isOn = true;
                },
                () =>
                {
                    Destroy(popupAnimatorCustom.gameObject);
                })
                .AddTo(this);
        }

        /// <summary>
        /// アイテム交換確認ポップアップ
        /// </summary>
        /// <param name="cost"></param>
        public void ShowPurchaseCheckPopup(string itemName, int cost, int itemId, int shopProductId, int itemType, int productCount)
        {
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.purchaseCheckPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            var purchaseCheckPopup = popupAnimatorCustom.Popup as PurchaseCheckPopup;

            // Initialize runs before Open via ContinueWith; a result of 1 means the player
            // confirmed, and only then does the exchange request start.
            purchaseCheckPopup.Initialize(itemName, cost, itemId, itemType, productCount)
                .ContinueWith(_ => purchaseCheckPopup.Open(false))
                .Subscribe(x =>
                {
                    //「はい」を押した場合はショップアイテム交換APIへ
                    if (x == 1)
                    {
                        this.ShowItemPurchaseCompletedPopup(shopProductId, itemName);
                    }
                },
                () =>
                {
                    Destroy(popupAnimatorCustom.gameObject);
                })
                .AddTo(this);
        }
        //購入完了ポップアップを表示する
        private void ShowItemPurchaseCompletedPopup(int shopProductId, string itemName)
        {
            bool isPackExist = false;
            // productName starts as the passed item name so the limit-exceeded popup can name the
            // item even when the request fails before any response.
            string productName = itemName;
            int itemCount = 0;
            int previousCount = 0;
            int itemId = 0;
            int itemType = 0;
            var shopItemExchange = new ShopItemExchange(shopProductId);
            shopItemExchange.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    productName = nwData.ResponseData.ProductName;
                    itemCount = nwData.ResponseData.ItemCount;
                    itemId = nwData.ResponseData.ItemId;
                    previousCount = nwData.ResponseData.PreviousCount;
                    itemType = nwData.ResponseData.ItemType;
                    // A non-empty PackInfoList chooses the pack result popup; the pack details are
                    // copied into packInfoArray, which that popup receives.
                    isPackExist = nwData.ResponseData.PackInfoList.Length > 0;

                    if (isPackExist)
                    {
                        packInfoArray = new ShopItemExchange.ResponseBody.BasicData.PackInfoData[nwData.ResponseData.PackInfoList.Length];
                        nwData.ResponseData.PackInfoList.CopyTo(packInfoArray, 0);
                    }
                },
                ex =>
                {
                    if (ex is NetworkException)
                    {
                        var exception = ex as NetworkException;
                        // Error 1902 shows the limit-exceeded popup with the item name; other
                        // errors show nothing here, and the completion handler does not run after
                        // an error.
                        if (exception.ErrorCode == 1902)
                        {
                            var popup = PopupManager.Instance.CreateDefaultDialog();
                            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ItemPurchaseConfirmation),
                                string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ItemLimitExceeded), productName),
                                ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                            .Subscribe(x => { },
                            () =>
                            {
                            })
                            .AddTo(this);
                        }
                    }
                },
                () =>
                {
                    //パックがある場合はパック購入完了ポップアップへ。なければアイテム交換購入完了ポップアップへ。
                    if (isPackExist)
                    {
                        var popupObj = PopupManager.Instance.CreateCustomDialog(this.packPurchaseCompletedPopupPrefab);
                        PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
                        var packPurchaseCompletedPopup = popupAnimatorCustom.Popup as PackPurchaseCompletedPopup;

                        packPurchaseCompletedPopup.Initialize(productName, itemId, packInfoArray, this)
                            .ContinueWith(_ => packPurchaseCompletedPopup.Open(false))
                            .Subscribe(x =>
                            {
                            },
                            () =>
                            {
                                Destroy(popupAnimatorCustom.gameObject);
                                // The item list is reloaded after the result popup closes, which
                                // also refreshes the star counts shown in the header.
                                this.ItemListUpdate();
                            })
                            .AddTo(this);
                    }
                    else
                    {
                        var popupObj = PopupManager.Instance.CreateCustomDialog(this.itemSinglePurchasePopupPrefab);
                        PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
                        var itemSinglePurchasePopup = popupAnimatorCustom.Popup as PurchaseCompletedPopup;

                        itemSinglePurchasePopup.Initialize(productName, itemId, itemCount, previousCount, itemType)
                            .ContinueWith(_ => itemSinglePurchasePopup.Open(false))
                            .Subscribe(x =>
                            {
                            },
                            () =>
                            {
                                Destroy(popupAnimatorCustom.gameObject);
                                this.ItemListUpdate();
                            })
                            .AddTo(this);
                    }
                })
                .AddTo(this);
        }

        /// <summary>
        /// ストア未処理の購入情報から、再度ストア処理を開始する。
        /// </summary>
        private void PurchaseRestorationProcessing()
        {
            // Resumes store purchases not yet registered with the server. Each one goes through
            // ShowStoreCompletedPopup, which registers the receipt, consumes the purchase and
            // shows its own result.
            this.MenuController.ShowRaycastBlock();

            AndroidIAB.getInventory((_result, _purchaseList) =>
            {
                if (_result.isSuccess())
                {
                    foreach (var purchase in _purchaseList)
                    {
                        this.ShowStoreCompletedPopup(purchase.productId, purchase.getReceipt(), purchase);
                    }
                }
                else
                {
                    // The inventory read failed, so the code is handled like a failed purchase: a
                    // user cancel shows the cancel popup, anything else goes to Home.
                    this.PurchaseCancelDicision(_result.code);
                }
            });
        }

        /// <summary>
        /// 成功した以外のエラー処理
        ///       result.code result.message
        /// 取り消し     -2         cancel order.
        /// エラー      -1         error with network.
        /// 承認待ち     -3         pending in case of using parental control restriction.
        /// </summary>
        /// <param name="code"></param>
        private void OtherThanSuccess(int code)
        {
            // Maps -2 to the cancel popup, -1 to the store connection failure and -3 to parental
            // approval pending; other codes show nothing.
            if (code == -2)
            {
                this.ShowCancelPurchasePopup();
            }
            else if (code == -1)
            {
                this.StoreConnectionFailed(code);
            }
            else if (code == -3)
            {
                this.PendingParentApproval();
            }
        }

        /// <summary>
        /// 失敗した場合はどのエラー
        /// </summary>
        /// <param name="code">エラーコード</param>
        private void PurchaseCancelDicision(int code)
        {
            // Only the user-cancel code keeps the player in the shop; every other store code shows
            // the connection failure popup and returns to Home.
            if (code == errorCodeUserCanceled)
            {
                this.ShowCancelPurchasePopup();
            }
            else
            {
                this.StoreConnectionFailed(code);
            }
        }

        /// <summary>
        /// ホームへ戻るポップアップ表示
        /// </summary>
        private void ShowBackToHomePopup(int errorCode)
        {
            // Shows the connection failure text with the formatted code; closing it hides the
            // raycast block and changes to the Home child scene.
            var code = string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopErrorCode), errorCode);
            var reason = string.Format("{0}\n{1}", ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StoreConnectionFailure), code);
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError),
                               reason,
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                    this.ChangeChildScene(SceneManage.Scene.Scenes.Home, null);
                })
                .AddTo(this);
        }

        /// <summary>
        /// ストア処理失敗。ホームに戻る。
        /// </summary>
        /// <param name="errorCode"></param>
        private void StoreConnectionFailed(int errorCode)
        {
            // The body has three lines: purchase failed, the GetBackIntoTheShop text and the error
            // code. After OK the raycast block is hidden and the scene returns to Home.
            var code = string.Format(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopErrorCode), errorCode);
            var reason = string.Format("{0}\n{1}\n{2}", ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.SystemError.IAPPurchaseFailed), ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.GetBackIntoTheShop), code);
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ShopStoreError),
                               reason,
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                .Subscribe(x => { },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                    this.ChangeChildScene(SceneManage.Scene.Scenes.Home, null);
                })
                .AddTo(this);
        }

        /// <summary>
        /// ストアから取得したが、まだ処理の完了していない購入情報を取得する
        /// </summary>
        /// <returns></returns>
        private IObservable<int> PurchaseIncompleteNumber()
        {
            // Each call makes its own ReplaySubject, so a subscriber that attaches after the
            // inventory callback has already run still receives the count. The count is emitted
            // once and followed by completion.
            var number = new ReplaySubject<int>();

            AndroidIAB.getInventory((_result, _purchaseList) =>
            {
                if (_result.isSuccess())
                {
                    number.OnNext(_purchaseList.Count);
                    number.OnCompleted();
                }
                else
                {
                    // On failure the back-to-home popup is shown here, and OnError reaches the
                    // subscribers, which is why their error handlers can stay empty.
                    this.ShowBackToHomePopup(_result.code);
                    number.OnError(new System.ApplicationException());
                }
            });

            return number.AsObservable();
        }

        /// <summary>
        /// 未処理購入情報があることのお知らせポップアップ
        /// </summary>
        private void ShowPurchaseIncompletePopup()
        {
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.RestartPurchaseProcessingTitle),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.RestartPurchaseProcessing),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.OK))
                .Subscribe(x => { },
                () =>
                {

                    // After OK the resume flow starts; PurchaseRestorationProcessing raises the
                    // raycast block itself.
                    this.PurchaseRestorationProcessing();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 確認処理が開始した後に、すでに処理が完了しているのが発覚したので処理完了
        /// </summary>
        private void ShowAlreadyCompletedPopup()
        {
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchase),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.NoInterruptionProcessingDescription),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Close))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    // Ends the pending-purchase button flow when the store has nothing left to
                    // register.
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        /// <summary>
        /// ストア情報が取得できていない
        /// </summary>
        private void ShowNotFoundProductListPopup()
        {
            //今スクロールビューに映ってレイアウトされたCellをレイアウト再計算する必要なく消して再描画する
            isNotFoundProductList = true;

            // The flag is set before the popup so the getStoreInfo observer sees the failure as
            // soon as the caller sets getStoreInfo. This popup does not hide the raycast block.
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StoreInformationGetErrorTitle),
                    ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StoreInformationGetError),
                    "はい").Subscribe(x =>
                    {
                        if (x == 1)
                        {
                            return;
                        }
                    })
                    .AddTo(this);
        }
        //購入制限ポップアップ
        private void ShowBillingLimitationPopup()
        {
            string message = string.Empty;
            // Shows the billing limitation text and hides the raycast block on close, ending a
            // purchase that buyItem refused to start.
            message = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.BillingLimitationAndroid);
            
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.BillingLimitationTitle),
                                message,
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Close))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 幼児のストア処理が親の認可待ち
        /// </summary>
        private void PendingParentApproval()
        {
            // Parental-approval-pending notice; closing it hides the raycast block and leaves the
            // player in the shop.
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ApprovalPendingTitle),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ApprovalPending),
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Close))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 無限までいっぱいかどうかをチェック
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        private bool IsInfiniteOver(int length)
        {
            ///残り生成可能数だけで描画できるか
            return length > this.infiniteScroll.instantateItemCount;
        }

        /// <summary>
        /// ショップストアエラーポップアップ
        /// </summary>
        private void ShowPurchaseErrorPopup(string title, string message)
        {
            // Shared close-only dialog for registration errors, shown once the store purchase has
            // been consumed; it hides the raycast block when closed.
            var popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYes(title,
                               message,
                               ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Close))
                .Subscribe(x =>
                {
                },
                () =>
                {
                    this.MenuController.HideRaycastBlock();
                })
                .AddTo(this);
        }

        #endregion

        #region ボタンイベント

        /// <summary>
        /// スター切り替えボタン
        /// </summary>
        private void ClickedStarToggle(bool isOn)
        {
            // The active tab's toggle is made non-interactable so pressing it again cannot reload
            // the list, and endCount restarts so icon counting begins at zero.
            this.starToggle.interactable = !isOn;
            endCount = 0;

            //初回の描画で、このボタンを推した時にリストの初期化するのを避ける処理
            if (isOn && !isFirst)
            {
                //初期化情報を開始する
                this.titleText.text = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.StarPurchase);

                // If store info failed, the star list is not reloaded and the scroll view is
                // hidden, since there are no store details to pair the products with.
                if (!this.isNotFoundProductList)
                {
                    //タブが切り替わるというのが初めてじゃないタイミングかつ、
                    //ストア情報の取得が成功している場合は
                    this.ProductListUpdate();

                    //初タブ遷移を通過しているため、無効化
                    this.isFirstTransitItemTab = false;
                }
                else
                {
                    scrollViewObj.SetActive(false);
                }
            }
            //初回描画の遷移の場合は、isFirstがオンになっていないためこのブロックを通過して、返ってisFirstフラグを消しているので、はじめの起動がスター画面なのに、アイテム画面へ戻るボタンを押した挙動になることを回避できる
            else
            {
                // The first call, made while isFirst is still true, only clears the flag, so the
                // initial star display is not reloaded as if the player had switched back from the
                // item tab.
                this.isFirst = false;
            }

            // The scroll stays hidden until the product icons report in, keeping half-drawn cells
            // out of view.
            if (!this.isProductIconLoaded)
            {
                this.scrollViewObj.SetActive(false);
            }
        }

        /// <summary>
        /// アイテム切り替えボタン
        /// </summary>
        private void ClickedItemToggle(bool isOn)
        {
            // Each time the item tab is turned on, the item list is requested again; the scroll
            // view is hidden until the item icons have loaded the first time.
            this.itemToggle.interactable = !isOn;
            endCount = 0;

            if (isOn)
            {
                //初期化情報を開始する
                this.titleText.text = ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.ItemPurchase);
                this.ItemListUpdate();

                if (!this.isItemIconLoaded)
                {
                    this.scrollViewObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// イベント切り替えボタン
        /// </summary>
        private void ClickedEventToggle(bool isOn)
        {
            // Disables the event tab while it is on, matching the other tabs; its content is not
            // handled here.
            this.eventToggle.interactable = !isOn;
        }

        /// <summary>
        /// 購入処理完了ボタン
        /// </summary>
        private void ClickedBuyCompleteButton(Unit a)
        {
            // Asks the player to confirm, then checks the store inventory: pending purchases are
            // resumed, otherwise the already-completed popup ends the flow.
            ValdeNor.UI.PopupDialog popup = PopupManager.Instance.CreateDefaultDialog();
            popup.OpenYesNo(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.PurchaseProcessingComplete),
                                ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Shop.PurchaseProcessingDescription),
                                ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.Yes),
                                ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.Common.No))
            .Subscribe(x =>
            {
                // 1 is the Yes button; only then is the raycast block raised. Inventory failures
                // are handled by the back-to-home popup inside PurchaseIncompleteNumber.
                if (x == 1)
                {
                    this.MenuController.ShowRaycastBlock();
                    this.PurchaseIncompleteNumber()
                        .Subscribe(num =>
                        {
                            //現在の処理中の数が０以上なら購入の再処理を行う
                            if (num > 0)
                            {
                                this.PurchaseRestorationProcessing();
                            }
                            //０以下なら処理を完了させる
                            else
                            {
                                this.ShowAlreadyCompletedPopup();
                            }
                        },
                        ex =>
                        {

                        })
                        .AddTo(this);
                }
            },
            () =>
            {
            })
            .AddTo(this);
        }

        /// <summary>
        /// 購入履歴ボタン
        /// </summary>
        private void ClickedHistoryButton(Unit a)
        {
            // History, sort and terms buttons share one pattern: create the custom dialog, open
            // it, and destroy the wrapper object when the popup completes.
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.shopHistoryPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            var shopHistoryPopup = popupAnimatorCustom.Popup as ShopHistoryPopup;

            shopHistoryPopup.Open(false).Subscribe(x =>
            {
            },
            () =>
            {
                Destroy(popupAnimatorCustom.gameObject);
            })
            .AddTo(this);
        }

        /// <summary>
        /// 並び替えボタン表示
        /// </summary>
        /// <param name="a">未使用</param>
        private void OpenSortPopup(Unit a)
        {
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.shopSortPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            var shopSortPopup = popupAnimatorCustom.Popup as ShopSortPopup;

            // Initialize returns the popup, so Open can be chained onto it; the selection result
            // is ignored here.
            shopSortPopup.Initialize().Open(false).Subscribe(x =>
            {
            },
            () =>
            {
                Destroy(popupAnimatorCustom.gameObject);
            })
            .AddTo(this);
        }

        /// <summary>
        /// 各種規約ボタン処理
        /// </summary>
        /// <param name="a">未使用</param>
        private void ClikedTermsButton(Unit a)
        {
            var popupObj = PopupManager.Instance.CreateCustomDialog(this.variousTermsPopupPrefab);
            PopupAnimatorCustom popupAnimatorCustom = popupObj as PopupAnimatorCustom;
            var variousTermsPopup = popupAnimatorCustom.Popup as VariousTermsPopup;

            // Same open-and-destroy pattern as the sort popup, for the terms popup.
            variousTermsPopup.Initialize().Open(false).Subscribe(x =>
            {
            },
            () =>
            {
                Destroy(popupAnimatorCustom.gameObject);
            })
            .AddTo(this);
        }

        #endregion
    }
}
