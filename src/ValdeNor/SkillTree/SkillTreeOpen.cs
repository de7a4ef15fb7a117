/*
 * Runs the slide-in panel that confirms opening skill tree panels and works out what that costs.
 * SetItem supplies the held items; Initialize then resets the flags, builds one node per panel,
 * writes the reward text and computes the needs, where CalcStardustDict may shift a stardust
 * shortfall onto a rainbow item. ChangeOpenItem shows either the stardust cost or the star cost,
 * as the toggle picks. Open hands out a fresh subject that the buttons finish: confirming emits
 * the cost info and completes, while cancelling or going to the shop completes with no value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRI.Adx2;
using DG.Tweening;
using Game;
using ValdeNor;
using ValdeNor.Item;
using ValdeNor.LocalizeText;
using ValdeNor.User;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ValdeNor.SkillTree
{
    public class SkillTreeOpen : MonoBehaviour
    {
        [SerializeField]
        private Button canselButton;
        [SerializeField]
        private Button openButton;
        [SerializeField]
        private Toggle changeItemToggle;
        [SerializeField]
        private SkillTreeItemContent changeStardustItem;
        [SerializeField]
        private SkillTreeItemContent changeStarItem;
        [SerializeField]
        private SkillTreeNode skillTreePanel;
        [SerializeField]
        private Transform nodeParent;
        [SerializeField]
        private Text detailsText;
        [SerializeField]
        private StarDustSetting starDustSetting;
        [SerializeField]
        private SkillTreeItemContent useStarContent;
        [SerializeField]
        private GameObject useStarObj;
        [SerializeField]
        private Text needItemText;
        [SerializeField]
        private GameObject notEnoughField;
        [SerializeField]
        private Text notEnoughText;
        [SerializeField]
        private GameObject useRainbowObj;
        [SerializeField]
        private Text useRainbowText;
        [SerializeField]
        private UI.NotEnoughConfirmationPopup notEnoughConfirmationPopupPrefab;
        [SerializeField]
        private UI.OpenItemConfirmationPopup openItemConfirmationPopupPrefab;

        // アニメーション時間
        [SerializeField]
        private float duration = 0.1f;
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private Vector3 openPos;
        [SerializeField]
        private Vector3 closePos;

        // 開放チェック用ノードリスト
        private List<SkillTreeNode> nodeList = new List<SkillTreeNode>();
        /// <summary>
        /// Maps an item ID to the count still needed from that item after any shortfall was moved
        /// to a rainbow item; CreateNeedItem rebuilds it.
        /// </summary>
        private Dictionary<int, int> stardustDict = new Dictionary<int, int>();
        private List<ItemData> itemList = new List<ItemData>();
        /// <summary>
        /// IDs of items whose shortfall was moved onto a rainbow item, so their rows can be flagged
        /// as exchanged.
        /// </summary>
        private List<int> changeRainbowItemIDList = new List<int>();

        // 開放結果
        private Subject<SkillTreeOpenInfo> result;
        /// <summary>
        /// Reused for every open: CreateNeedItem sets starValue, and OnClickOpen sets isStardust
        /// just before the info is emitted.
        /// </summary>
        private SkillTreeOpenInfo info = new SkillTreeOpenInfo();

        // アニメーション用シーケンス
        private Sequence moveSequence;

        /// <summary>
        /// Set by CalcStardustDict when a need cannot be met even after rainbow conversion; only
        /// Initialize clears it.
        /// </summary>
        private bool isNotEnoughStardust = false;
        /// <summary>
        /// Set when any shortfall was moved onto a rainbow item; it drives the rainbow notice in
        /// stardust mode.
        /// </summary>
        private bool isUseRainbow = false;
        /// <summary>
        /// Mirrors the toggle: true means the cost is paid in stars instead of stardust.
        /// </summary>
        private bool isUseStar = false;
        private bool isOpen = false;

        public bool IsOpen => isOpen;
        public Action<bool> SelectPanelsLineAction { get; set; }

        /// <summary>
        /// The cancel and open buttons and the star toggle, as the scene joined them.
        /// </summary>
        private void Awake()
        {
            // AddTo(this) ends each subscription when this component is destroyed, so the handlers
            // never run on a destroyed object.
            canselButton.OnClickAsObservable().Subscribe(OnClickCansel).AddTo(this);
            openButton.OnClickAsObservable().Subscribe(OnClickOpen).AddTo(this);
            changeItemToggle.OnValueChangedAsObservable().Subscribe(OnChangeValue).AddTo(this);
        }

        /// <summary>
        /// 開放.
        /// </summary>
        /// <returns></returns>
        public IObservable<SkillTreeOpenInfo> Open()
        {
            // When the panel is already shown, it first slides out and deactivates, and only once
            // that completes is it reactivated and slid in from closePos.
            if (isOpen == true)
            {
                Close()
                    .Subscribe(
                        _ => { } ,
                        () =>
                        {
                            this.gameObject.SetActive(true);
                            rectTransform.anchoredPosition = closePos;
                            moveSequence = DOTween.Sequence();
                            moveSequence.Append(rectTransform.DOAnchorPos(openPos, duration).SetEase(Ease.Linear));
                        }
                    );
            }
            else
            {
                // When the panel is not open, Initialize has already activated the object, so only
                // the slide from closePos to openPos is started.
                rectTransform.anchoredPosition = closePos;
                moveSequence = DOTween.Sequence();
                moveSequence.Append(rectTransform.DOAnchorPos(openPos, duration).SetEase(Ease.Linear));
            }

            // This is set at once, before any queued close finishes, and each call replaces the
            // result subject, so callers must subscribe to the value this call returns.
            isOpen = true;
            this.result = new Subject<SkillTreeOpenInfo>();

            return this.result.AsObservable();
        }

        /// <summary>
        /// 閉じる.
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> Close()
        {
            // The returned observable emits no value and only completes, after the slide-out ends
            // and the object is deactivated, so subscribers should listen for completion.
            isOpen = false;
            var close = new Subject<Unit>();
            moveSequence = DOTween.Sequence();
            moveSequence.Append(rectTransform.DOAnchorPos(closePos, duration).SetEase(Ease.Linear)
                                                                             .OnComplete(() =>  // 実行区間が明確なので onComplete使用しましたが、状況による
                                                                             {
                                                                                 this.gameObject.SetActive(false);
                                                                                 close.OnCompleted();
                                                                             }));

            return close.AsObservable();
        }

        /// <summary>
        /// スターダストのアイテムセット.
        /// </summary>
        /// <param name="itemDataList"></param>
        public void SetItem(List<ItemData> itemDataList)
        {
            // Copies the entries into the internal list, replacing what was there, so later
            // changes to the caller's list don't alter it.
            this.itemList.Clear();
            foreach ( var item in itemDataList )
            {
                this.itemList.Add(item);
            }
        }

        /// <summary>
        /// セットアップ.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public SkillTreeOpen Initialize(List<SkillTreeData> data)
        {
            // Activating first lets the nodes and contents below be built on a live object.
            this.gameObject.SetActive(true);

            // 初期化
            this.isUseRainbow = false;
            this.isNotEnoughStardust = false;
            this.changeItemToggle.isOn = false;
            this.isUseStar = false;
            // The hook is told true here and false on each path that closes the panel from a
            // button.
            SelectPanelsLineAction?.Invoke(true);

            if(SkillTreeManager.Instance.IsEventCard)
            {
                // イベントカードはスターチェンジ不可能
                this.changeItemToggle.gameObject.SetActive(false);
            }
            else
            {
                // Needs SetItem to have supplied at least one item, as the first item's icon is
                // placed on the toggle.
                SkillTreeManager.Instance.LoadDropImage(itemList[0].ItemID, itemList[0].ItemType, (sprite) => { changeStardustItem.SetSprite(itemList[0].ItemID, sprite); });
                SkillTreeManager.Instance.LoadDropImage(0, ItemType.FreeStar, (sprite) => { changeStarItem.SetSprite(0, sprite); });
            }

            // CreateNeedItem must run after the flags are reset above, because CalcStardustDict
            // only ever sets them to true.
            CreateNodes(data);
            SetDetails(data);
            CreateNeedItem(data);

            return this;
        }


        /// <summary>
        /// 報酬先生成とセット(レインボーの変換含)
        /// </summary>
        /// <param name="data"></param>
        private void CreateNeedItem(List<SkillTreeData> data)
        {
            //コンテンツのスターダストのリセット(高レアが足りない時に低レアを使って追加消費させる)
            this.starDustSetting.ClearItemContent();
            // Need counts and the exchanged-ID list are rebuilt from scratch for the given panels.
            this.stardustDict.Clear();
            this.changeRainbowItemIDList.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                CalcStardustDict(data[i]);
            }

            // Every held item gets a row, and an item that no panel needs shows a need of 0.
            foreach (var item in this.itemList)
            {
                if (stardustDict.ContainsKey(item.ItemID))
                {
                    bool isChange = false;
                    // A row is marked short only when some need is unmet overall and this item's
                    // own need exceeds its count; for example, a need of 3 with 5 held clears the
                    // mark.
                    bool isNotEnough = this.isNotEnoughStardust;

                    if (stardustDict[item.ItemID] <= item.ItemCount)
                    {
                        if (item.ItemEffectType != (int)ItemEffectType.StardustMulti)
                        {
                            // Only ordinary items are flagged as exchanged; the rainbow item
                            // itself never is.
                            if (changeRainbowItemIDList.Contains(item.ItemID))
                            {
                                isChange = true;
                            }

                            isNotEnough = false;
                        }
                        else
                        {
                            isNotEnough = false;
                        }
                    }

                    this.starDustSetting.SetNeedItem(item, stardustDict[item.ItemID], isNotEnough, isChange);
                }
                else
                {
                    this.starDustSetting.SetNeedItem(item, 0);
                }


            }

            // The star cost is the sum of NeedStarValue over all panels (for example, 10 and 15
            // give 25), and it is marked short when StarSum is below it.
            int needStarValue = 0;

            for (int i = 0; i < data.Count; i++)
            {
                needStarValue = needStarValue + data[i].NeedStarValue;
            }

            this.useStarContent.SetItemNeedCount(needStarValue, UserMaster.UserData.StarSum < needStarValue);
            info.starValue =  needStarValue;
            ChangeOpenItem();
        }

        private void CalcStardustDict(SkillTreeData data)
        {
            // Needs are added up per item across all entries, and any shortfall is moved after
            // each entry, so every check sees the running total.
            for(int i=0; i<data.SkillTreeOpenData.Length; i++)
            {
                var itemId = data.SkillTreeOpenData[i].ItemID;

                if (!this.stardustDict.ContainsKey(itemId))
                {
                    this.stardustDict[itemId] = 0;
                }

                this.stardustDict[itemId] += data.SkillTreeOpenData[i].ItemValue;
                // Null when the user holds none of this item; the event-card branch below counts
                // that as a shortage.
                var item = this.itemList.FirstOrDefault(iData => iData.ItemID == itemId);

                // Event items are never exchanged: a missing item, or a running need above the
                // held count, simply marks a shortage.
                if(SkillTreeManager.Instance.IsEventCard)
                {
                    // イベントアイテム。
                    if( item == null || item.ItemCount < this.stardustDict[itemId])
                    {
                        this.isNotEnoughStardust = true;
                    }
                }
                else if (item != null)
                {
                    // スターチェンジ可能
                    if (item.ItemEffectType != (int)ItemEffectType.StardustMulti && item.ItemCount < this.stardustDict[itemId])
                    {
                        // Null when no rainbow item shares this ItemEffectValue; the shortfall
                        // then stays on the item itself.
                        var changeRainbowItem = this.GetStardustChangeRainbow(item);

                        if (changeRainbowItem == null)
                        {
                            this.isNotEnoughStardust = true;
                            continue;
                        }

                        if (!this.stardustDict.ContainsKey(changeRainbowItem.ItemID))
                        {
                            this.stardustDict[changeRainbowItem.ItemID] = 0;
                        }

                        if (!changeRainbowItemIDList.Contains(item.ItemID)) { changeRainbowItemIDList.Add(item.ItemID); }

                        // Shortfall trace: a need of 5 with 3 held gives a diffCount of 2, so the
                        // rainbow item's need rises by 2 and this item's need drops to 3, exactly
                        // what is held.
                        var diffCount = this.stardustDict[itemId] - item.ItemCount;
                        this.stardustDict[changeRainbowItem.ItemID] += diffCount;
                        this.stardustDict[itemId] -= diffCount;

                        this.isUseRainbow = true;
                        //変換後に不足しているか
                        if (changeRainbowItem.ItemCount < this.stardustDict[changeRainbowItem.ItemID])
                        {
                            this.isNotEnoughStardust = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ノード生成.
        /// </summary>
        /// <param name="dataList"></param>
        private void CreateNodes(List<SkillTreeData> dataList)
        {
            // Earlier nodes are destroyed first, so repeated Initialize calls don't stack them.
            ClearNodeList();

            // The template is active only while cloning, so the clones start active while the
            // template itself stays hidden.
            skillTreePanel.gameObject.SetActive(true);

            foreach (var data in dataList)
            {
                //開放可能な項目をnodeとして生成.
                var node = Instantiate(skillTreePanel, nodeParent);
#pragma warning disable 0618
                node.SetOpenSkillTreeData(data, SkillTreeManager.Instance.GetTreeIcon((SkillTreeItemType)data.PanelData.RewardType));
#pragma warning restore 0618
                this.nodeList.Add(node);
            }

            skillTreePanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// NodeList初期化.
        /// </summary>
        private void ClearNodeList()
        {
            for (int i = 0; i < this.nodeList.Count; i++)
            {
                Destroy(this.nodeList[i].gameObject);
                // Slots are nulled before the list is cleared; Destroy itself takes effect at the
                // end of the frame.
                this.nodeList[i] = null;
            }

            nodeList.Clear();
        }

        /// <summary>
        /// 解放アイテム切り替え.
        /// </summary>
        private void ChangeOpenItem()
        {
            // With stars chosen, the button stays enabled even when stars are short; OnClickOpen
            // then offers the shop instead.
            openButton.interactable = isUseStar || !isNotEnoughStardust;
            this.starDustSetting.gameObject.SetActive(!isUseStar);
            useStarObj.SetActive(isUseStar);
            if(SkillTreeManager.Instance.IsEventCard)
            {
                // イベントカードは必要ポイントは変更されない
                this.needItemText.text = LocalizeTextManager.GetText(TextType.SkillTree.PopupRequiredEventItem);
            }
            else
            {
                this.needItemText.text = isUseStar ? LocalizeTextManager.GetText(TextType.SkillTree.PopupRequiredStars) : LocalizeTextManager.GetText(TextType.SkillTree.PopupRequiredStardust);
            }

            if (isUseStar)
            {
                // In star mode the warning depends only on StarSum against the summed cost, and in
                // stardust mode only on the conversion result.
                ShowNotEnoughText(!(UserMaster.UserData.StarSum >= info.starValue));
            }
            else
            {
                ShowNotEnoughText(isNotEnoughStardust);
            }


            // The rainbow notice shows only in stardust mode, when a conversion happened and
            // nothing is still short.
            this.useRainbowObj.SetActive(!isUseStar && isUseRainbow && !isNotEnoughStardust);
            this.useRainbowText.text = LocalizeTextManager.GetText(TextType.SkillTree.UseRainbow);
            // The toggle shows the other currency: the stardust icon while stars are used, and the
            // star icon otherwise.
            this.changeStardustItem.gameObject.SetActive(isUseStar);
            this.changeStarItem.gameObject.SetActive(!isUseStar);
        }

        private void ShowNotEnoughText(bool isShow)
        {
            notEnoughField.SetActive(isShow);
            notEnoughText.text = LocalizeTextManager.GetText(TextType.SkillTree.NotEnough);
        }


        /// <summary>
        /// 詳細設定.
        /// </summary>
        /// <param name="data"></param>
        private void SetDetails(List<SkillTreeData> data)
        {
            // Each panel adds one line; lines are joined with a newline, with none after the last.
            detailsText.text = string.Empty;
            for (int i = 0; i < data.Count; i++)
            {
                string rewardText = SkillTreeManager.Instance.GetRewardTypeName(data[i].PanelData.RewardType);
                switch (data[i].PanelData.RewardType)
                {
                    case RewardType.Active:
                    case RewardType.Stylish:
                    case RewardType.Elegant:
                        // Stat rewards read as the type name plus the value, so a RewardValue of 3
                        // ends in + 3.
                        detailsText.text += $"{rewardText} + {data[i].PanelData.RewardValue}";
                        break;
                    case RewardType.KillerTrick:
                        detailsText.text += $"{rewardText} : {data[i].PanelData.RewardName} {LocalizeTextManager.GetText(TextType.SkillTree.OpenKillerTrickDetails)}";
                        break;
                    // Illustration changes leave out the type name and show only the reward name
                    // and the details text.
                    case RewardType.IllustChange:
                        detailsText.text += $"{data[i].PanelData.RewardName} {LocalizeTextManager.GetText(TextType.SkillTree.OpenRewardDetails)}";
                        break;
                    default:
                        detailsText.text += $"{rewardText} : {data[i].PanelData.RewardName} {LocalizeTextManager.GetText(TextType.SkillTree.OpenRewardDetails)}";
                        break;
                }

                if (i != data.Count - 1)
                {
                    detailsText.text += "\n";
                }
            }

            // The text box height is set to the text's preferred height so every line fits, and
            // the width is kept.
            detailsText.rectTransform.sizeDelta = new Vector2(detailsText.rectTransform.sizeDelta.x, detailsText.preferredHeight);
        }

        /// <summary>
        /// Returns the first held StardustMulti item whose ItemEffectValue equals the given item's,
        /// or null when none matches.
        /// </summary>
        private ItemData GetStardustChangeRainbow(ItemData itemData)
        {
            foreach (var item in itemList)
            {
                if (item.ItemEffectType == (int)ItemEffectType.StardustMulti && itemData.ItemEffectValue == item.ItemEffectValue)
                {
                    return item;
                }
            }

            return null;
        }

        private void OnDestroy()
        {
            ClearNodeList();
            // Destroys the node objects through ClearNodeList before dropping every list and
            // callback reference.
            nodeList = null;
            stardustDict.Clear();
            stardustDict = null;
            changeRainbowItemIDList.Clear();
            changeRainbowItemIDList = null;

            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i] = null;
            }
            itemList.Clear();
            itemList = null;

            result = null;
            moveSequence = null;
            SelectPanelsLineAction = null;
        }

        #region callback
        /// <summary>
        /// Cancelling completes the result without a value, which callers can tell apart from a
        /// confirmed open; Open must have run first so that result exists.
        /// </summary>
        private void OnClickCansel(Unit _)
        {
            SelectPanelsLineAction?.Invoke(false);
            Close();
            result.OnCompleted();
        }

        private void OnClickOpen(Unit _)
        {
            // Records the chosen currency before any popup, so the emitted info matches the toggle
            // at click time.
            info.isStardust = !isUseStar;

            // In star mode with too few stars, the popup's confirm closes this panel, switches to
            // the Shop scene and completes the result without a value.
            if (isUseStar &&UserMaster.UserData.StarSum < info.starValue)
            {
                // スター不足時は不足確認メッセージ。
                var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(notEnoughConfirmationPopupPrefab);
                var popup = (UI.NotEnoughConfirmationPopup)popupAnimator.Popup;

                popup.Init(info.starValue, false)
                    .Open()
                    .Subscribe(
                        __ =>
                        {
                            SelectPanelsLineAction?.Invoke(false);
                            Close();
                            Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Shop, null);
                            result.OnCompleted();
                        } ,
                        () =>
                        {
                            // The popup's own completion destroys its object, whichever way it
                            // ended.
                            Destroy(popupAnimator.gameObject);
                        }
                    )
                    .AddTo(this);
            }
            else
            {
                // 解放アイテム確認メッセージ表示。
                var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(openItemConfirmationPopupPrefab);
                var popup = (UI.OpenItemConfirmationPopup)popupAnimator.Popup;

                popup.Initialize(starDustSetting.ItemContents,info.starValue, isUseStar, isUseRainbow)
                    .Open()
                    .Subscribe(
                        __ =>
                        {
                            SelectPanelsLineAction?.Invoke(false);
                            Close();
                            // Only this path emits the info, right before completing, so a
                            // subscriber gets at most one value.
                            result.OnNext(info);
                            result.OnCompleted();
                        } ,
                        () =>
                        {
                            Destroy(popupAnimator.gameObject);
                        }
                    )
                    .AddTo(this);
            }
        }

        private void OnChangeValue(bool isOn)
        {
            // Events that repeat an unchanged value are ignored, so no sound or slide is replayed.
            if (isUseStar != isOn)
            {
                if (isOn)
                {
                    // オン
                    SoundManager.PlaySe("SE_SYS_MOTSU");
                }
                else
                {
                    // オフ
                    SoundManager.PlaySe("SE_SYS_HANASU");
                }

                isUseStar = isOn;
                ChangeOpenItem();
                // The panel slides in again from closePos, so the switch of cost display is
                // animated.
                rectTransform.anchoredPosition = closePos;
                moveSequence = DOTween.Sequence();
                moveSequence.Append(rectTransform.DOAnchorPos(openPos, duration).SetEase(Ease.Linear));
            }
        }

        #endregion
    }
}
