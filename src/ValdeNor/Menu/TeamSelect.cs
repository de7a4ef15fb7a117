/*
 * Runs the team selection menu, where the player cycles through saved decks, picks boost items or
 * an auto-play ticket, and then moves on to music selection. Init connects the buttons and the
 * flick gesture to their handlers and builds the deck array from TeamManager. It then loads the
 * dance item info, or reuses the cached copy, and splits it into the one auto-play ticket and the
 * in-game items. base.Init runs only after every item icon has loaded. Deck changes go through the
 * direction field, which a per-frame observer turns into ChangeDeck and SetTeam. Selected items
 * and the auto ticket exclude each other, and clearing one goes through a yes/no dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.FlickTrigger;
using ValdeNor.Item;
using ValdeNor.UI;
using DG.Tweening;
using ValdeNor.Team;
using ValdeNor.Card;
using UniRx;

using VELBEVEX.Network;
using VELBEVEX.Network.Common;
using ItemData = ValdeNor.Item.ItemData;
using CardData = ValdeNor.Card.CardData;

using SceneManage.Scene;
using CRI.Adx2;
using CommonEnums;
using ValdeNor.SoulLink;
using ValdeNor.LocalizeText;

namespace ValdeNor.Menu
{
    /// <summary>
    /// チーム選択画面
    /// </summary>
    public partial class TeamSelect : MenuChildScene
    {
        #region Field

        [SerializeField]
        private GameObject leftField;

		/// <summary>
		/// Moved to one of two fixed positions by ChangeUI, depending on whether team selection or
		/// the decided state is shown.
		/// </summary>
		[SerializeField]
		private GameObject backgroundFocus;

		[SerializeField]
		private Button decideButton;

        /// <summary>
        /// 編集ボタン
        /// </summary>
		[SerializeField]
        private Button editButton;

        /// <summary>
        /// 編集ボタンのテキスト更新用
        /// </summary>
		[SerializeField]
        private Text transitEditText;

        /// <summary>
        /// 絆リンクボタン
        /// </summary>
		[SerializeField]
        private Button soulLinkButton;

        #region AutoTicket

        /// <summary>
        /// オートチケット本体の画像
        /// </summary>
        [SerializeField]
        private Image autoTicketImage;

        /// <summary>
        /// オートチケットの所持数表示フォーマット
        /// </summary>
        [SerializeField]
        private Text autoTicketCountFormat;

        /// <summary>
        /// オートチケットの所持数表示
        /// </summary>
        [SerializeField]
        private Text autoTicketCount;

        /// <summary>
        /// オートチケット使用ボタン
        /// </summary>
        [SerializeField]
        private Button useAutoTicketButton;

        /// <summary>
        /// チケットを所持していた場合のオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject hasAutoTicket;

        /// <summary>
        /// 利用中マーク
        /// </summary>
        [SerializeField]
        private Image checkMarkImage;

        /// <summary>
        /// チケットを所持していない場合のオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject noneTicket;

        /// <summary>
        /// オートチケットボタンのテキスト制御
        /// 利用状態に合わせて画像で切り替え
        /// </summary>
        [SerializeField]
        private AutoTicketButtonText useAutoTicketText;
        /// <summary>
        /// オートチケットボタンのテキスト制御
        /// 利用状態に合わせて画像で切り替え
        /// </summary>
        [SerializeField]
        private AutoTicketButtonText buyAutoTicketText;
        
        #endregion

        /// <summary>
        /// Enabled only while team selection is active (see ChangeUI), so flicking cannot change
        /// decks after the team is decided.
        /// </summary>
        [SerializeField]
        private FlickTrigger flickTrigger;

        [SerializeField]
        private Button leftButton;

        [SerializeField]
        private Button rightButton;

        [SerializeField]
        private Text teamName;

        /// <summary>
        /// Indexed in parallel with dancerLevelTexts, the three stat text arrays and each deck's
        /// DancerDataList, so every deck must hold at least this many dancers.
        /// </summary>
        [SerializeField]
        private CardSetting[] cardSettings;

        /// <summary>
        /// One slot per selectable item; SetSelectItem shows the icon for the ID at the same index
        /// and hides slots with no valid ID.
        /// </summary>
        [SerializeField]
        private Image[] itemIcons = new Image[3];

        /// <summary>
        /// スクリプトで管理
        /// </summary>
        [SerializeField]
        private Image[] carousels = new Image[5];

        /// <summary>
        /// Instantiated through PopupManager each time the item button is pressed, and destroyed
        /// again when the popup completes.
        /// </summary>
        [SerializeField]
        private ItemSelectPopup itemSelectPopupPrefab;

        /// <summary>
        /// アイテム選択ボタン
        /// </summary>
        [SerializeField]
        private Button itemButton;
        
        /// <summary>
        /// 絆選択画像の実態
        /// </summary>
        [SerializeField]
        private CanvasGroup soulLinkCanvasGroup;

        /// <summary>
        /// 絆選択の中断ボタン
        /// </summary>
        [SerializeField]
        private Button soulLinkInterruptButton;

        /// <summary>
        /// 決定オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject decideImageObj;

        /// <summary>
        /// 決定後チーム選択が行われないようにするフィルター
        /// </summary>
        [SerializeField]
        private GameObject blockImageObj;

        /// <summary>
        /// チームのトータルパラメーター
        /// </summary>
        [SerializeField]
        private Text totalActiveText;
        [SerializeField]
        private Text totalStylishText;
        [SerializeField]
        private Text totalElegantText;

        /// <summary>
        /// ダンサーのレベル
        /// </summary>
		[SerializeField]
        private Text[] dancerLevelTexts;

        /// <summary>
        /// ダンサーのアクティブ値
        /// </summary>
        [SerializeField]
        private Text[] dancerActiveTexts;

        /// <summary>
        /// ダンサーのスタイリッシュ値
        /// </summary>
        [SerializeField]
        private Text[] dancerStylishTexts;

        /// <summary>
        /// ダンサーのエレガント値
        /// </summary>
        [SerializeField]
        private Text[] dancerElegantTexts;

        /// <summary>
        /// パラメータ変更時のエフェクトをオフにしておくための変数
        /// </summary>
        [SerializeField]
        private GameObject upActiveEffectRes;
        [SerializeField]
        private GameObject upStylishEffectRes;
        [SerializeField]
        private GameObject upElegantEffectRes;

        #endregion

        #region Field

        /// <summary>
        /// Its sorting order drops from 0 to -1 once the team is decided, so it draws behind other
        /// canvases.
        /// </summary>
        [SerializeField]
        private Canvas myTeamCanvas;

        [SerializeField]
        private SoulLinkTriangle soulLinkTriangle;

        #endregion


        /// <summary>
        /// One-based deck ID, matched against TeamDeck.TeamDeckID and kept between 1 and
        /// TeamManager.TeamLimitNum by ChangeDeck.
        /// </summary>
        private int currentID = 1;
        /// <summary>
        /// Holds decks 1 through TeamLimitNum in order, filled once in Init and searched by ID
        /// rather than by index.
        /// </summary>
        private TeamDeck[] teamArray = null;

        private TeamDeck currentTeam = null;

		/// <summary>
		/// Maps in-game item ID to its icon and is filled as the icons load. Init counts its
		/// entries to know when all icons have arrived.
		/// </summary>
		private Dictionary<int, Sprite> itemIconDict = new Dictionary<int, Sprite>();

        /// <summary>
        /// 選択中のアイテムID
        /// </summary>
        private int[] selectItemIDs = null;

        /// <summary>
        /// 向き
        /// </summary>
        private int direction = 0;

        /// <summary>
        /// ブースト率(%)
        /// </summary>
        private int activeBoostRate = 1;
        /// <summary>
        /// Like activeBoostRate, this is a percentage where 100 means no boost.
        /// </summary>
        private int stylishBoostRate = 1;
        private int elegantBoostRate = 1;
        /// <summary>
        /// Rate used when no matching boost item is selected; a stat is multiplied by rate and then
        /// by percent, so 100 keeps it unchanged.
        /// </summary>
        private const int defaultBoostRate = 100;
        /// <summary>
        /// A decimal multiplier, so the scaling in UpdateParamsText does no float rounding before
        /// the cast to int truncates.
        /// </summary>
        private const decimal percent = 0.01m;
       
        /// <summary>
        /// ゲーム内で使用できるアイテムデータ ブーストのみ
        /// </summary>
        private ItemData[] ingameItemArray = null;

        /// <summary>
        /// オートプレイチケットの情報
        /// </summary>
        private ItemData autoItem = null;

        /// <summary>
        /// オートチケットで行うかどうか
        /// </summary>
        private bool useAutoTicket = false;

        // ------------------------------------------------------------------------------------------

        private void ResetPopup(Action<int> callback)
        {
            // Shows a yes/no dialog asking to clear the current choice and passes the dialog's
            // result to callback; the handlers treat 1 as yes.
            PopupManager popMan = PopupManager.Instance;
            var dialog = popMan.CreateDefaultDialog();

            string title = LocalizeTextManager.GetText(TextType.TeamSelect.ResetSelectItem);
            string message = LocalizeTextManager.GetText(TextType.TeamSelect.ResetDescription);


            // The subscription is tied to this GameObject, so a callback cannot run after the
            // scene object is destroyed.
            dialog.OpenYesNo( title, message, "はい", "いいえ" )
                .Subscribe(( _value ) =>
                {
                    callback( _value );
                })
                .AddTo( this.gameObject );
        }

        #region Init(初期化)

        // ------------------------------------------------------------------------------------------
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="initEndEvent"></param>
        public override void Init(Action initEndEvent)
        {
            TeamSelectData prevData = SceneData as TeamSelectData;
            NetworkManager nMan = NetworkManager.Instance;

            // The scene file joined these buttons and the flick to their handlers.
            decideButton.OnClickAsObservable().Subscribe(Init).AddTo(this);
            // These handlers are only joined once here, so calling Init again would subscribe them
            // twice.
            editButton.OnClickAsObservable().Subscribe(EditButtonPress).AddTo(this);
            soulLinkButton.OnClickAsObservable().Subscribe(SoulLinkButtonPress).AddTo(this);
            soulLinkInterruptButton.OnClickAsObservable().Subscribe(SoulLinkInterrupt).AddTo(this);
            leftButton.OnClickAsObservable().Subscribe(OnClickLeft).AddTo(this);
            rightButton.OnClickAsObservable().Subscribe(OnClickRight).AddTo(this);
            itemButton.OnClickAsObservable().Subscribe(ItemButtonPress).AddTo(this);
            useAutoTicketButton.OnClickAsObservable().Subscribe(UseAutoTicketButtonPress).AddTo(this);
            flickTrigger.FlickAction = OnFlick;
            // UniRx checks direction every frame. A non-zero value moves one deck, and ChangeDeck
            // resets it to 0 so the next input registers as a fresh change. Two inputs in the same
            // frame therefore move only one deck.
            this.ObserveEveryValueChanged(x => x.direction).Where(d => d != 0).Subscribe(_ => { ChangeDeck(); SetTeam(); }).AddTo(this);
            // Polls the auto-ticket flag every frame, so any code that flips useAutoTicket updates
            // the check mark without calling SetCheckMark.
            this.ObserveEveryValueChanged(_ => IsUseAutoTicket()).Subscribe(SetCheckMark).AddTo(this);

            // The scene file held the carousel dots and item icons that the arrays are sized for, and the dancers.
            for (int i = 0; i < carousels.Length; i++) carousels[i] = carousels[i] ?? new GameObject("carousel" + i).AddComponent<Image>();
            // Slots left empty in the scene get a new Image, so SetSelectItem and SetTeam can
            // index every slot without null checks.
            for (int i = 0; i < itemIcons.Length; i++) itemIcons[i] = itemIcons[i] ?? new GameObject("itemIcon" + i).AddComponent<Image>();
            BuildDancers();

            // The decks come from TeamManager; the current one is shown first.
            this.teamArray = Enumerable.Range(1, TeamManager.Instance.TeamLimitNum).Select(TeamManager.Instance.GetTeam).ToArray();
            // Restores the deck the manager last recorded and falls back to deck 1 when no
            // positive ID is stored.
            this.currentID = TeamManager.Instance.CurrentTeamID > 0 ? TeamManager.Instance.CurrentTeamID : 1;
            SetTeam();

            // The response is cached on NetworkManager, so the request only happens on the first
            // visit. Both branches then do the same splitting and icon loading.
            if (nMan.DanceItemInfo == null)
            {
                var danceItemInfoApi = new DanceItemInfoApi();
                danceItemInfoApi.RequestApi((nwData) =>
                {
                    // Cached right away so later visits take the else branch.
                    nMan.DanceItemInfo = nwData;

                    // Sized one less than the list, so the list must contain exactly one auto-play
                    // entry. Every other entry fills the next free slot through index.
                    this.ingameItemArray = new ItemData[nwData.ResponseData.DanceItemList.Length - 1];

                    int index = 0;

                    for(int i = 0; i < nwData.ResponseData.DanceItemList.Length; i++)
                    {
                        // GetHashCode of an int-backed enum returns its underlying value, so this
                        // compares the numeric effect type from the server.
                        if(nwData.ResponseData.DanceItemList[i].ItemEffectType 
                            == ItemEffectType.DanceAuto.GetHashCode())
                        {
                            this.autoItem
                              = new ItemData(nwData.ResponseData.DanceItemList[i]);

                            this.autoTicketCount.text = this.autoItem.ItemCount.ToString();

                            this.autoTicketCountFormat.text = LocalizeTextManager.GetText(TextType.Item.NumberOfPossessions);

                            // With no tickets owned, the buy variant replaces the use variant, and
                            // UseAutoTicketButtonPress sends the player to the shop.
                            var hasTicket = autoItem.ItemCount > 0;
                            this.hasAutoTicket.SetActive(hasTicket);
                            this.useAutoTicketText.Init(TextType.TeamSelect.Use);

                            this.noneTicket.SetActive(!hasTicket);
                            this.buyAutoTicketText.Init(TextType.TeamSelect.Buy);
                        }
                        else
                        {
                            this.ingameItemArray[index] = new ItemData(nwData.ResponseData.DanceItemList[i]);
                            index++;
                        }
                    }

                    // Restores the choice passed back from the previous scene. Items are restored
                    // only when auto play was off. Auto play is restored only if a ticket is still
                    // owned, so using the last ticket leaves auto play off.
                    Action callBack = () =>
                    {
                        if (prevData != null)
                        {
                            if (!prevData.AutoPlay)
                            {
                                this.selectItemIDs = prevData.SelectItems;
                                this.SetSelectItem();
                            }
                            else
                            {
                                if (autoItem != null
                                    && autoItem.ItemCount > 0)
                                {
                                    this.useAutoTicket = prevData.AutoPlay;
                                }
                            }    
                        }

                    };

                    ItemManager iMan = ItemManager.Instance;

                    // The ticket icon loads independently and is not counted toward finishing
                    // Init.
                    iMan.LoadResourcesData(AssetPath.ItemIconImage(autoItem.ItemID, autoItem.ItemType),
                         (iconSprite) =>
                         {
                             this.autoTicketImage.sprite = iconSprite;
                         });

                    if (this.ingameItemArray != null
                        && this.ingameItemArray.Length > 0)
                    {
                        foreach (var item in this.ingameItemArray)
                        {
                            iMan.LoadResourcesData(AssetPath.ItemIconImage(item.ItemID, item.ItemType),
                             (iconSprite) =>
                             {
                                 // Add requires distinct item IDs, because a repeated key throws.
                                 this.itemIconDict.Add(item.ItemID, iconSprite);

                                 // Each load adds one entry. When the count reaches the number of
                                 // in-game items, the restored selection is applied and base.Init
                                 // runs. For example, with 3 items this happens on the third icon,
                                 // in whatever order they arrive.
                                 if (this.itemIconDict.Count == this.ingameItemArray.Length)
                                 {
                                     if (callBack != null)
                                     {
                                         callBack();
                                     }

                                     base.Init(initEndEvent);
                                 }
                             });
                        }
                    }
                    else
                    {
                        // With no in-game items there are no icons to wait for, so initialization
                        // finishes at once.
                        if (callBack != null)
                        {
                            callBack();
                        }

                        base.Init(initEndEvent);
                    }
                });
            }
            else
            {
                // Same split as the callback branch above, but it runs synchronously on the cached
                // response.
                this.ingameItemArray = new ItemData[nMan.DanceItemInfo.ResponseData.DanceItemList.Length - 1];

                int index = 0;

                for (int i = 0; i < nMan.DanceItemInfo.ResponseData.DanceItemList.Length; i++)
                {
                    if (nMan.DanceItemInfo.ResponseData.DanceItemList[i].ItemEffectType
                        == ItemEffectType.DanceAuto.GetHashCode())
                    {
                        this.autoItem
                          = new ItemData(nMan.DanceItemInfo.ResponseData.DanceItemList[i]);

                        this.autoTicketCount.text = this.autoItem.ItemCount.ToString();

                        this.autoTicketCountFormat.text = LocalizeTextManager.GetText(TextType.Item.NumberOfPossessions);

                        var hasTicket = autoItem.ItemCount > 0;
                        this.hasAutoTicket.SetActive(hasTicket);
                        this.useAutoTicketText.Init(TextType.TeamSelect.Use);

                        this.noneTicket.SetActive(!hasTicket);
                        this.buyAutoTicketText.Init(TextType.TeamSelect.Buy);
                    }
                    else
                    {
                        this.ingameItemArray[index] = new ItemData(nMan.DanceItemInfo.ResponseData.DanceItemList[i]);
                        index++;
                    }
                }

                // Same restore rules as the callback in the request branch above.
                Action callBack = () =>
                {
                    if (prevData != null)
                    {
                        if (!prevData.AutoPlay)
                        {
                            this.selectItemIDs = prevData.SelectItems;
                            this.SetSelectItem();
                        }
                        else
                        {
                            if (autoItem != null
                                && autoItem.ItemCount > 0)
                            {
                                this.useAutoTicket = prevData.AutoPlay;
                            }
                        }
                    }

                };

                ItemManager iMan = ItemManager.Instance;

                iMan.LoadResourcesData(AssetPath.ItemIconImage(autoItem.ItemID, autoItem.ItemType),
                     (iconSprite) =>
                     {
                         this.autoTicketImage.sprite = iconSprite;
                     });

                if (this.ingameItemArray != null
                    && this.ingameItemArray.Length > 0)
                {
                    foreach (var item in this.ingameItemArray)
                    {
                        iMan.LoadResourcesData(AssetPath.ItemIconImage(item.ItemID, item.ItemType),
                         (iconSprite) =>
                         {
                             this.itemIconDict.Add(item.ItemID, iconSprite);

                             // Finishes initialization once every in-game icon is in the
                             // dictionary, as in the request branch.
                             if (this.itemIconDict.Count == this.ingameItemArray.Length)
                             {
                                 if (callBack != null)
                                 {
                                     callBack();
                                 }

                                 base.Init(initEndEvent);
                             }
                         });
                    }
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack();
                    }

                    // Without in-game items the restore and base.Init run at once.
                    base.Init(initEndEvent);
                }
            }
        }

        #endregion // Init(初期化)

        /// <summary>
        /// TeamUIの更新
        /// </summary>
        public void SetTeam()
        {
            // Redraws everything for currentID: card visuals, per-dancer numbers, raw totals and
            // the carousel dot. It then recomputes boost rates and overwrites the totals with
            // boosted values.
            TeamManager tMan = TeamManager.Instance;

            int totalActive = 0;
            int totalStylish = 0;
            int totalElegant = 0;

            // Records the shown deck as the manager's current team, so the choice persists when
            // this screen is left.
            tMan.CurrentTeamID = this.currentID;

            // Looked up by TeamDeckID, not by array index; the array order is only assumed by the
            // carousel.
            this.currentTeam = this.teamArray.FirstOrDefault(team => team.TeamDeckID == this.currentID);

            teamName.text = this.currentTeam.TeamName;

            for (int i = 0; i < cardSettings.Length; i++)
            {
                this.cardSettings[i].SetCard(this.currentTeam.DancerDataList[i].GetCardData(), null, false, true);

                CardData cardData = this.currentTeam.DancerDataList[i].GetCardData();

                // These raw sums are shown only briefly, because UpdateParamsText below replaces
                // them with boosted totals.
                totalActive += cardData.Active;
                totalStylish += cardData.Stylish;
                totalElegant += cardData.Elegant;

                this.dancerActiveTexts[i].text = cardData.Active.ToString();
                this.dancerStylishTexts[i].text = cardData.Stylish.ToString();
                this.dancerElegantTexts[i].text = cardData.Elegant.ToString();
                this.dancerLevelTexts[i].text = cardData.CardLevel.ToString();
            }

            this.totalActiveText.text = totalActive.ToString();
            this.totalStylishText.text = totalStylish.ToString();
            this.totalElegantText.text = totalElegant.ToString();

            for (int i = 0; i < carousels.Length; i++)
            {
                // Highlights the dot for the current deck in cyan and paints the rest black. For
                // example, currentID 3 lights carousels[2].
                this.carousels[i].color
                    = i == currentID - 1
                    ? new Color(0f, 0.925f, 0.886f, 1f)
                    : new Color(0 / 255f, 0 / 255f, 0 / 255f, 255 / 255f);
            }

            this.UpdateParams();
            this.UpdateParamsText();
        }

        /// <summary>
        /// 選択されているアイテム情報をUIに反映する
        /// </summary>
        private void SetSelectItem()
        {
            // Icon slots beyond the number of selected IDs, and empty slots, are hidden. Every other
            // selected ID must have an icon in itemIconDict, or the lookup throws.
            for (int i = 0; i < this.itemIcons.Length; i++)
            {
                if (this.selectItemIDs != null
                    && this.selectItemIDs.Length > i
                    && IsValidItemID(this.selectItemIDs[i]))
                {
                    this.itemIcons[i].enabled = true;
                    this.itemIcons[i].sprite = this.itemIconDict[this.selectItemIDs[i]];
                }
                else
                {
                    this.itemIcons[i].enabled = false;
                }
            }

            this.UpdateParams();

            this.UpdateParamsText();
        }
        
        /// <summary>
        /// アイテムによるパラメータ変更値更新
        /// パラメータのText更新は呼び出し側で行う
        /// </summary>
        private void UpdateParams()
        {
            // Rates start back at 100 and effects start hidden on every call, so deselecting an
            // item removes its boost.
            this.activeBoostRate = defaultBoostRate;
            this.stylishBoostRate = defaultBoostRate;
            this.elegantBoostRate = defaultBoostRate;
            
            upActiveEffectRes.SetActive(false);
            upStylishEffectRes.SetActive(false);
            upElegantEffectRes.SetActive(false);

            // With null selectItemIDs nothing is selected, so all rates stay at 100.
            if (this.selectItemIDs != null)
            {
                IEnumerable<ItemData> getItem = this.ingameItemArray
                    .Where(item => this.selectItemIDs.Contains(item.ItemID));

                if (getItem != null)
                {
                    foreach (ItemData item in getItem)
                    {
                        // Only in-game items boost stats. Items of other types are skipped even if
                        // their IDs are selected.
                        if (item.ItemType == ItemType.InGame)
                        {
                            if (item.ItemEffectType
                                == ItemEffectType.ActiveEnhance.GetHashCode())
                            {
                                // The rate is 100 plus the item's effect value. A value of 20
                                // gives 120, meaning +20%. If two selected items boost the same
                                // stat, the later one in ingameItemArray replaces the earlier one
                                // instead of adding to it.
                                this.activeBoostRate
                                    = defaultBoostRate + item.ItemEffectValue;

                                upActiveEffectRes.SetActive(true);
                            }
                            else if (item.ItemEffectType
                              == ItemEffectType.StylishEnhance.GetHashCode())
                            {
                                this.stylishBoostRate
                                  = defaultBoostRate + item.ItemEffectValue;

                                upStylishEffectRes.SetActive(true);
                            }
                            else if (item.ItemEffectType
                              == ItemEffectType.ElegantEnhance.GetHashCode())
                            {
                                this.elegantBoostRate
                                  = defaultBoostRate + item.ItemEffectValue;

                                upElegantEffectRes.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ブースト値の反映したパラメータ値を更新する
        /// </summary>
        private void UpdateParamsText()
        {
            // Recomputes the team totals with the current boost rates. Each dancer's numbers stay
            // unboosted and only the totals are boosted.
            TeamManager tMan = TeamManager.Instance;

            int totalActive = 0;
            int totalStylish = 0;
            int totalElegant = 0;

            tMan.CurrentTeamID = this.currentID;

            this.currentTeam = this.teamArray.FirstOrDefault(team => team.TeamDeckID == this.currentID);

            teamName.text = this.currentTeam.TeamName;

            for (int i = 0; i < cardSettings.Length; i++)
            {
                CardData cardData = this.currentTeam.DancerDataList[i].GetCardData();

                // Each dancer's stat is scaled and truncated on its own before it is summed. For
                // example, Active 133 at rate 110 gives 14630 × 0.01 = 146.3, which adds 146.
                // Active 155 at rate 120 adds 186.
                totalActive += (int)((cardData.Active * this.activeBoostRate) * percent);
                totalStylish += (int)((cardData.Stylish * this.stylishBoostRate) * percent);
                totalElegant += (int)((cardData.Elegant * this.elegantBoostRate) * percent);

                this.dancerActiveTexts[i].text = cardData.Active.ToString();
                this.dancerStylishTexts[i].text = cardData.Stylish.ToString();
                this.dancerElegantTexts[i].text = cardData.Elegant.ToString();
                this.dancerLevelTexts[i].text = cardData.CardLevel.ToString();
            }

            this.totalActiveText.text = totalActive.ToString();
            this.totalStylishText.text = totalStylish.ToString();
            this.totalElegantText.text = totalElegant.ToString();
        }

        /// <summary>
        /// 選択しているアイテムの状態から自動でアイテムを選択されるかどうかを返す
        /// </summary>
        /// <returns></returns>
        private bool SetAutoItem()
        {
            // True when nothing is selected, with either a null array or an empty one.
            return this.selectItemIDs == null
                || this.selectItemIDs.Length.Equals(0);
        }    

        /// <summary>
        /// 矢印による変更
        /// </summary>
        private void ChangeDeck()
        {
            // Moves one deck in direction and wraps at both ends. With TeamLimitNum 5, moving
            // right from 5 gives 1 and moving left from 1 gives 5.
            this.currentID += direction;

            if (this.currentID > TeamManager.Instance.TeamLimitNum)
            {
                this.currentID = 1;
            }
            else if (this.currentID < 1)
            {
                this.currentID = TeamManager.Instance.TeamLimitNum;
            }

            // Reset so the direction observer sees the next input as a new change, even when it is
            // the same direction as before.
            this.direction = 0;
        }
        
        /// <summary>
        /// UIの状態の切り替え
        /// </summary>
        /// <param name="isTeamSelect"></param>
        public void ChangeUI(bool isTeamSelect)
        {
            // With true, the screen is browsable: navigation and edit controls are shown and the
            // left panel is full size. With false, the team is decided: controls are hidden, the
            // panel shrinks to 0.6 and the decided image appears.
            this.flickTrigger.enabled = isTeamSelect;
            this.leftButton.gameObject.SetActive(isTeamSelect);
            this.rightButton.gameObject.SetActive(isTeamSelect);
            this.editButton.gameObject.SetActive(isTeamSelect);
            this.soulLinkButton.gameObject.SetActive(isTeamSelect);

            this.leftField.transform.localScale
                = isTeamSelect
                ? Vector3.one
                : new Vector3(0.6f, 0.6f, 1.0f);

            this.backgroundFocus.transform.position
                = isTeamSelect
                ? new Vector3(-330, 0, 0)
                : new Vector3(330, 0, 0);

            this.decideImageObj.SetActive(!isTeamSelect);

            // Hidden in both states; Init(Unit) turns it on when the decide button is pressed.
            this.blockImageObj.SetActive(false);

            this.myTeamCanvas.sortingOrder = isTeamSelect ? 0 : -1;
        }

        #region Event(イベント)

        // ----------------------------------------------------------------------------------
        void Init(UniRx.Unit _)
        {
            // Blocks further team input while the scene changes to music selection.
            this.blockImageObj.SetActive(true);

            int[] getSelectItem = null;

            // Auto play sends only the ticket's ID. Otherwise only positive IDs are sent, because
            // 0 marks an empty slot. The result is null when nothing was ever selected.
            if (this.useAutoTicket)
            {
                getSelectItem = new int[] { this.autoItem.ItemID };    
            }
            else 
            {
                if (this.selectItemIDs != null)
                {
                    getSelectItem = this.selectItemIDs
                        .Where(id => id > 0)
                        .ToArray();
                }
            }

            // Returned to this screen later as SceneData, where Init restores the items or the
            // auto flag from it.
            var setData
                = new TeamSelectData(getSelectItem, this.useAutoTicket,
                    Scenes.MusicSelect, new Scenes[] { SceneManage.Scene.Scenes.MusicSelect});

            ChangeChildScene(Scenes.MusicSelect, setData);
        }

        void EditButtonPress(UniRx.Unit _)
        {
            ChangeChildScene(Scenes.TeamFormation, null);
        }

        void SoulLinkButtonPress(UniRx.Unit _)
        {
            // The interrupt button is shown at once but becomes interactable only when the 0.2 s
            // fade-in ends, so it cannot be tapped mid-fade.
            soulLinkInterruptButton.gameObject.SetActive(true);
            soulLinkCanvasGroup
                .DOFade(1f, 0.2f)
                .OnComplete(() => {
                    soulLinkInterruptButton.interactable = true; 
                });
        }

        void SoulLinkInterrupt(UniRx.Unit _)
        {
            // Disabled before fading out and hidden only when the fade completes, so no second tap
            // lands during the fade.
            soulLinkInterruptButton.interactable = false; 
            soulLinkCanvasGroup
                .DOFade(0f, 0.2f)
                .OnComplete(() => {
                    soulLinkInterruptButton.gameObject.SetActive(false);
                });
        }

        /// <summary>
        /// The flick plays the tap sound itself; the arrow buttons only set direction.
        /// </summary>
        void OnFlick(int dir) {
            direction = dir;
            SoundManager.PlaySe(CommonSE.SE_SYS_TAP.ToString());
        }

        void OnClickRight(UniRx.Unit _) {
            direction = 1;
        }

        void OnClickLeft(UniRx.Unit _) {
            direction = -1;
        }

        void ItemButtonPress(UniRx.Unit _)
        {
            // Items cannot be picked while the auto ticket is on. The dialog offers to turn auto
            // play off first.
            if (!useAutoTicket)
            {
                PopupAnimatorCustom popupAnimatorCustom = PopupManager.Instance.CreateCustomDialog(itemSelectPopupPrefab);
                ItemSelectPopup popup = (ItemSelectPopup)popupAnimatorCustom.Popup;

                // Each change in the popup updates the boost rates and totals right away. The item
                // icons are refreshed only when the popup closes.
                popup.Initialize(ingameItemArray, selectItemIDs, itemIconDict, (selectIDs) =>
                {
                    selectItemIDs = selectIDs;
                    UpdateParams();
                    UpdateParamsText();
                });

                // The completion callback applies the final selection to the icon slots and
                // destroys the popup's GameObject.
                popup.Open(false)
                    .Subscribe((x) => { }, () =>
                    {
                        SetSelectItem();
                        Destroy(popupAnimatorCustom.gameObject);
                    })
                    .AddTo(this);
            }
            else
            {
                ResetPopup(ResetEventEx02);
            }
        }

        void UseAutoTicketButtonPress(UniRx.Unit _)
        {
            // Auto play and item boosts exclude each other. Any selected item means the dialog
            // must clear the items before the ticket can be toggled.
            if (selectItemIDs != null
                && selectItemIDs.Any(id => id > 0))
            {
                ResetPopup(ResetEventEx);
                return;
            }

            // With a ticket owned, the flag toggles and the observer updates the check mark. With
            // none owned, the press opens the shop.
            if (autoItem != null
                && autoItem.ItemCount > 0)
            {
                useAutoTicket = !useAutoTicket;
            }
            else
            {
                var shopData = new ShopSceneData(true, Scenes.Shop, null);
                ChangeChildScene(Scenes.Shop, shopData);
            }
        }

        private bool IsUseAutoTicket()
            => useAutoTicket;
        private void SetCheckMark(bool _f)
            => checkMarkImage.gameObject.SetActive(_f);

        void ResetEventEx02(int val)
        {
            // A result of 1 means yes; auto play is turned off and the check-mark observer hides
            // the mark.
            if (val == 1)
            {
                useAutoTicket = false;
            }
        }

        void ResetEventEx(int val)
        {
            if (val == 1)
            {
                // A result of 1 means yes; the whole selection is cleared, which hides all item
                // icons and resets the boosts to 100.
                selectItemIDs = null;
                SetSelectItem();
            }
        }

        /// <summary>
        /// 0 or a negative number marks an empty item slot.
        /// </summary>
        private static bool IsValidItemID(int id)
                => id > 0;

        #endregion // Event(イベント)



        private void SetSoulLinkStatus()
        {
            soulLinkTriangle.SetCurrentTeamSoulLink();
        }



        #region OnDestroy

        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // Drops references to the decks, the current team and the item data when the scene
            // object is destroyed.
            if (this.teamArray != null)
            {
                for (int i = 0; i < this.teamArray.Length; i++)
                {
                    this.teamArray[i] = null;
                }
            }
            this.teamArray = null;

            this.currentTeam = null;

            this.ingameItemArray = null;
        }

        #endregion

        private static bool HasDirection(int dir)
                => dir != 0;
    }
}
