/*
 * Runs the card training panel: pick level-up items, preview the result, send the choice and
 * animate the experience gain on the owning CardDetails screen. Initialize copies the
 * training-info response into TrainingInfo, whose CardParamsList is indexed by level minus one and
 * gives each level's required experience and parameters, and builds one row per item. Each item
 * tap changes that row's use count by the plus/minus toggle and recomputes previewLevel and
 * previewExp, which later serve as the animation's target. The decide button sends the counts as
 * JSON, and after the response updates CardManager, a per-frame update fills the bar until the
 * preview is reached or skipped, then returns to Details.
 */
using ValdeNor.Item;
using ValdeNor.Card;
using ValdeNor.Dialog;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using VELBEVEX.Network;
using System.Collections.Generic;
using CRI.Adx2;
using System;
using UniRx;
using UniRx.Triggers;

namespace ValdeNor.Menu
{
    /// <summary>
    /// カードの育成リクエストでレスポンスのデータの挿げ替え
    /// </summary>
    public class Training : MonoBehaviour
    {
        /// <summary>
        /// カードの詳細
        /// </summary>
        [SerializeField]
        private CardDetails cardDetails;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        [SerializeField]
        private Button cancelButton;

        /// <summary>
        /// 決定ボタン
        /// </summary>
        [SerializeField]
        private Button decideButton;

        /// <summary>
        /// スキップトリガー
        /// </summary>
        [SerializeField]
        private Button skipTrigger;

        /// <summary>
        /// 閉じるトリガー
        /// </summary>
        [SerializeField]
        private Button closeTrigger;

        /// <summary>
        /// 増加か減少か
        /// </summary>
        [SerializeField]
        private Toggle plusMinusToggle;
        /// <summary>
        /// The toggle's on state means minus mode, so taps add items only while it is off.
        /// </summary>
        public bool IsPlus { get { return !plusMinusToggle.isOn; } }

        /// <summary>
        /// アイテムの親
        /// </summary>
        [SerializeField]
        private Transform ItemParent;

        /// <summary>
        /// アイテムのセッティング表示
        /// </summary>
        [SerializeField]
        private CardLevelUpItemContent itemContentObj;

        /// <summary>
        /// アイテムイベント
        /// </summary>
        private CardLevelUpItemContent[] itemContents;


        /// <summary>
        /// アイテムが使用か
        /// </summary>
        private bool isUseItem;

        /// <summary>
        /// レベルのプレビュー計算
        /// </summary>
        private int previewLevel;
        /// <summary>
        /// 経験値のプレビュー計算
        /// </summary>
        private int previewExp;

        /// <summary>
        /// 表示上のexp
        /// </summary>
        private int animExp;

        /// <summary>
        /// 表示上のlevel
        /// </summary>
        private int animLevel;

        /// <summary>
        /// 経験値アニメーションが始まったか
        /// </summary>
        private bool isCardEXPAnimStart;

        /// <summary>
        /// EXPアニメーションがスキップした感じで終了合図
        /// </summary>
        private bool isCardEXPAnimEnd;

        /// <summary>
        /// カードのデータ
        /// </summary>
        private CardData cardData;

        /// <summary>
        /// 情報
        /// </summary>
        private TrainingInfo trainingInfo;

        /// <summary>
        /// カードのレベルアップSEを鳴らして止めたいため
        /// </summary>
        private PlayInfo levelUpSE;

        /// <summary>
        /// カードID
        /// </summary>
        private int cardID = 1;
        /// <summary>
        /// 情報セット
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="nwData"></param>
        /// <returns></returns>
        public Training Initialize(int cardID, CardTrainingInfo nwData)
        {
            //アクティブする
            this.gameObject.SetActive(true);
            // The skip trigger stays hidden until a training response starts the experience
            // animation.
            skipTrigger.gameObject.SetActive(false);

            // The details screen this panel belongs to (the scene file held the reference).
            cardDetails = transform.parent.GetComponentInParent<CardDetails>();
            this.cardID = cardID;
            // The card as stored before training; previews start from its level and experience.
            cardData = CardManager.Instance.GetCardData(cardID);
            // No items are selected on opening, which also disables the decide button through the
            // observer set up in Start.
            isUseItem = false;
            previewLevel = cardData.CardLevel;
            previewExp = 0;


            // レスポンスのアイテム配列分のデータ挿げ替え
            trainingInfo = new TrainingInfo();
            // Each response item is copied into an ItemData, and this order becomes the row order
            // in CreateTrainingItems.
            trainingInfo.TrainingItemList = new ItemData[nwData.ResponseData.TrainingItemList.Length];
            for (int i = 0; i < trainingInfo.TrainingItemList.Length; i++)
            {
                trainingInfo.TrainingItemList[i] = new ItemData(nwData.ResponseData.TrainingItemList[i]);
            }

            // レスポンスのスキルツリーのパラメーターのパラメーターをクラスに格納
            trainingInfo.SkillTreeParams = new SkillTreeParamsData(
                nwData.ResponseData.SkillTreeParams.Active,
                nwData.ResponseData.SkillTreeParams.Stylish,
                nwData.ResponseData.SkillTreeParams.Elegant
            );

            // レスポンスのカードパラメーターのパラメーターをクラスに格納
            trainingInfo.CardParamsList = new CardParamsData[nwData.ResponseData.CardParamsList.Length];
            // Entry i takes the response's level, NextExp and parameters; every lookup indexes the
            // list by level minus one, so entry 0 is expected to hold level 1.
            for (int i = 0; i < trainingInfo.CardParamsList.Length; i++)
            {
                trainingInfo.CardParamsList[i] = new CardParamsData(
                    nwData.ResponseData.CardParamsList[i].Level,
                    nwData.ResponseData.CardParamsList[i].NextExp,
                    nwData.ResponseData.CardParamsList[i].Active,
                    nwData.ResponseData.CardParamsList[i].Stylish,
                    nwData.ResponseData.CardParamsList[i].Elegant
                );
            }

            // trainingItem配列分アイテム作成
            CreateTrainingItems();

            // Returns the panel itself so a caller can chain on it.
            return this;
        }

        /// <summary>
        /// カードのレベルアップ用アイテムの作成処理
        /// </summary>
        private void CreateTrainingItems()
        {
            //既に作成されているアイテムコンテンツを削除
            if (itemContents != null)
            {
                // Rows from a previous opening are destroyed before new ones are built, so
                // reopening does not stack duplicate rows.
                for (int i = 0; i < itemContents.Length; i++)
                {
                    Destroy(itemContents[i].gameObject);
                }
            }

            //見本アイテムをオンして
            //作って数を数値化して、情報を入れる
            //オフにしておく
            itemContentObj.gameObject.SetActive(true);
            // The template is activated so its copies start active, and it is hidden again after
            // the loop.
            itemContents = new CardLevelUpItemContent[trainingInfo.TrainingItemList.Length];
            for (int i = 0; i < trainingInfo.TrainingItemList.Length; i++)
            {
                // A fresh copy of the index is captured per pass so each row's callback reports
                // its own index; a for loop's variable is shared by all closures made in it.
                var _i = i;
                itemContents[_i] = Instantiate(itemContentObj, ItemParent);
                // Each row gets OnClickItem with its index and becomes non-interactable when the
                // card's level already equals its maximum.
                itemContents[_i].SetItemContent(trainingInfo.TrainingItemList[_i], () => OnClickItem(_i));
                //カードが最大レベルの場合はアイテムを消費できないように見た目を変える
                itemContents[_i].SetInteractable(cardData.CardLevel != cardData.MaxLevel);
            }
            itemContentObj.gameObject.SetActive(false);
        }

        /// <summary>
        /// 育成画面の情報を当てる
        /// </summary>
        public void SetCardLevelUpUI()
        {
            // Reloads the card so the screen shows the values CardManager stored after training;
            // the fill falls back to 0 when NeedExp is not above 0.
            cardData = CardManager.Instance.GetCardData(cardID);
            cardDetails.UpdateLevelText(cardData.CardLevel, cardData.NeedExp - cardData.Exp, cardData.NeedExp > 0 ? (float)cardData.Exp / cardData.NeedExp : 0);
            cardDetails.UpdateParamsText(cardData.Active, cardData.Stylish, cardData.Elegant);
            // Hides the bracketed preview values once the real values are back.
            cardDetails.ActivePreviewParamsText(false);
        }

        /// <summary>
        /// In plus mode a row's count rises only while below the owned count and while the last
        /// previewed level is under the card's maximum; in minus mode it falls only above zero.
        /// Because previewLevel comes from the previous tap's preview, adding stops once the
        /// preview reaches the maximum. Either way the preview and every row's count are
        /// recomputed.
        /// </summary>
        private void OnClickItem(int num)
        {
            if (IsPlus)
            {
                if (itemContents[num].UseItemCount < itemContents[num].ItemCount && previewLevel < cardData.MaxLevel)
                {
                    //消費数を入れる
                    itemContents[num].UseItemCount++;
                    // The sound plays only when the count actually changes.
                    SoundManager.PlaySe("SE_SYS_UP");
                }
            }
            else
            {
                //消費数を減らす
                if (itemContents[num].UseItemCount > 0)
                {
                    itemContents[num].UseItemCount--;
                    SoundManager.PlaySe("SE_SYS_DOWN");
                }
            }

            //使っているかチェックして
            isUseItem = IsSelectItems();
            //使ったら、合計値を入れる
            DisplayAfterLevelUp();

            //消費数を表示する
            DisplayAterItem();
        }

        /// <summary>
        /// カードのレベルと経験値を上げた結果を表示する
        /// </summary>
        private void DisplayAfterLevelUp()
        {
            // Preview values are shown only while at least one item is selected.
            cardDetails.ActivePreviewParamsText(isUseItem);

            if (isUseItem)
            {
                // Each preview starts again from the stored level and experience, so removing
                // items lowers the preview correctly.
                previewLevel = cardData.CardLevel;
                previewExp = cardData.Exp;

                //経験値を加算する
                for (var i = 0; i < itemContents.Length; i++)
                {
                    // The total gain is each row's effect times its use count, summed: rows of 100
                    // and 50 used 2 and 1 times add 250.
                    previewExp += itemContents[i].ItemEffectValue * itemContents[i].UseItemCount;
                }

                //経験値とレベルを計算
                while (previewExp >= trainingInfo.CardParamsList[previewLevel - 1].Exp
                    && previewLevel < trainingInfo.CardParamsList[trainingInfo.CardParamsList.Length - 1].Level)
                {
                    // At level 3 with 50 experience plus 250 the total is 300; if levels 3 and 4
                    // need 120 and 200, 300 passes level 3 leaving 180, which is below 200, so the
                    // preview is level 4 with 180. The loop never goes past the last listed level.
                    previewExp -= trainingInfo.CardParamsList[previewLevel - 1].Exp;
                    previewLevel += 1;
                }

                //最大レベルに達した場合は、Expが次のレベルに行かないように調整する
                if (previewLevel == trainingInfo.CardParamsList[trainingInfo.CardParamsList.Length - 1].Level)
                {
                    // At the last listed level the experience is pinned to that level's
                    // requirement, so the remaining count reads 0 and the bar is full when the
                    // requirement is above 0.
                    previewExp = trainingInfo.CardParamsList[trainingInfo.CardParamsList.Length - 1].Exp;
                }

                // Remaining and fill use the previewed level's requirement; in the example above
                // 200 − 180 leaves 20 and the fill is 0.9, shown in the preview color.
                cardDetails.UpdateLevelText(
                    previewLevel,
                    trainingInfo.CardParamsList[previewLevel - 1].Exp - previewExp,
                    trainingInfo.CardParamsList[previewLevel - 1].Exp > 0 ? (float)previewExp / trainingInfo.CardParamsList[previewLevel - 1].Exp : 0,
                    true
                );

                // Preview parameters add the response's skill tree bonus to the level's base
                // values.
                cardDetails.UpdatePreviewParamsText(
                    trainingInfo.CardParamsList[previewLevel - 1].Active + trainingInfo.SkillTreeParams.Active,
                    trainingInfo.CardParamsList[previewLevel - 1].Stylish + trainingInfo.SkillTreeParams.Stylish,
                    trainingInfo.CardParamsList[previewLevel - 1].Elegant + trainingInfo.SkillTreeParams.Elegant
                );
            }
            else
            {
                // With nothing selected the preview returns to the stored values and the level
                // text loses its preview color.
                previewLevel = cardData.CardLevel;
                previewExp = cardData.Exp;

                //アイテムを使わなかった場合は現在の値にすぐ戻す
                cardDetails.UpdateLevelText(cardData.CardLevel, cardData.NeedExp - cardData.Exp, cardData.NeedExp > 0 ? (float)cardData.Exp / cardData.NeedExp : 0);
            }
        }

        /// <summary>
        /// アイテムの消費数を更新する
        /// </summary>
        private void DisplayAterItem()
        {
            //アイテムの消費数を表示する
            for (var i = 0; i < itemContents.Length; i++)
            {
                // Each row refreshes its displayed count.
                itemContents[i].UpdateItemCount();
            }
        }

        /// <summary>
        /// 選択したアイテムを使用する
        /// </summary>
        private void OnClickUseItem()
        {
            // With nothing selected the decide action does nothing.
            if (isUseItem)
            {
                //経験値アニメを再生するための準備
                animExp = cardData.Exp;
                animLevel = cardData.CardLevel;
                // The bar starts from the stored experience, the animation's starting point.
                cardDetails.UpdateLevelText(animLevel, cardData.NeedExp - cardData.Exp, cardData.NeedExp > 0 ? (float)cardData.Exp / cardData.NeedExp : 0);
                // Cleared before the request, so the observer disables the decide button and a
                // second tap before the response does nothing.
                isUseItem = false;

                var useItemArray = new UseItemArray();
                List<UseItem> list = new List<UseItem>();

                for (int i = 0; i < itemContents.Length; i++)
                {
                    if (itemContents[i].UseItemCount > 0)
                    {
                        // Only rows with a positive count are sent, as item id and count pairs.
                        list.Add(new UseItem(itemContents[i].ItemID, itemContents[i].UseItemCount));
                    }
                }

                useItemArray.useItem = list.ToArray();
                // JsonUtility writes the public fields, giving
                // {"useItem":[{"item_id":…,"use_num":…}]}.
                var jsonData = JsonUtility.ToJson(useItemArray);
                var cardTraining = new CardTraining(cardID, jsonData);
                cardTraining.OnRequestAsObservable()
                  .Subscribe(nwData =>
                  {
                      // The new card state goes into CardManager; cardData here still holds the
                      // old state until SetCardLevelUpUI reloads it.
                      CardManager.Instance.UpdateCardData(cardData.CardID, nwData.ResponseData.CardAfterTraining);
                      //使用したアイテム数を減らす
                      for (int i = 0; i < itemContents.Length; i++)
                      {
                          //レスポンスデータ分を更新
                          var data = new ItemData(nwData.ResponseData.TrainingItemList[i]);
                          //使ったアイテムは0にしたいので、一旦入れる
                          itemContents[i].SetItemContent(data);
                          // Rows are refilled from the response's item list by the same index, so
                          // that list is expected to match itemContents in length and order; rows
                          // are disabled when the card now sits at its maximum level.
                          itemContents[i].SetInteractable(nwData.ResponseData.CardAfterTraining.CardLevel != nwData.ResponseData.CardAfterTraining.MaxLevel);
                      }

                      //EXPアニメを再生するための準備
                      isCardEXPAnimStart = true;
                      // The start flag lets the per-frame update from Start run the animation; the
                      // end flag is cleared so an earlier skip does not end it at once.
                      isCardEXPAnimEnd = false;
                      //キャンセルイベント
                      skipTrigger.gameObject.SetActive(true);

                      // Kept so the sound can be stopped when the animation finishes or is
                      // skipped.
                      levelUpSE = SoundManager.PlaySe("SE_SYS_STATUS_UP_CHARA");
                  }).AddTo(this);
            }
        }

        /// <summary>
        /// カードのEXPのアニメーションを行う
        /// </summary>
        private void OnCardEXPAnim()
        {
            //アニメーションが完了もしくはスキップできるタイミングでスキップができるか
            if (animLevel == previewLevel && animExp >= previewExp)
            {
                // The animation is done once the shown level equals the previewed level and the
                // shown experience has reached the preview; finishing reloads the card, stops the
                // sound and returns to Details, which hides this panel.
                skipTrigger.gameObject.SetActive(false);

                //アニメーション終了
                isCardEXPAnimStart = false;
                //カード詳細に戻すために、カード詳細の情報を当てる
                SetCardLevelUpUI();
                //レベルアップさせて使用したアイテムのSEを止める
                if (levelUpSE != null)
                {
                    SoundManager.Stop(levelUpSE);
                }
                //カード詳細に切り替え
                cardDetails.ChangeCardDetailsOptionType(CardDetailsOptionType.Details);
            }
            else
            {
                //現在のExp
                cardDetails.ExpBar.fillAmount += Time.deltaTime;
                // The bar grows by the frame time, so one level's bar takes about a second; the
                // shown experience is fill times the level's requirement, so fill 0.5 of 200 gives
                // 100 with 100 shown as remaining.
                animExp = Mathf.FloorToInt(cardDetails.ExpBar.fillAmount * trainingInfo.CardParamsList[animLevel - 1].Exp);
                cardDetails.NextExpValue.text = (trainingInfo.CardParamsList[animLevel - 1].Exp - animExp).ToString();
                //レベルアップの起点
                if (animExp >= trainingInfo.CardParamsList[animLevel - 1].Exp && animLevel < previewLevel)
                {
                    // A level is crossed only when the bar reaches the requirement and the target
                    // level is still higher; any excess is carried into the next level.
                    SoundManager.PlaySe("SE_SYS_TELOP_RANK_UP");
                    animExp -= trainingInfo.CardParamsList[animLevel - 1].Exp;
                    animLevel += 1;

                    // cardData still holds the pre-training card here, so reaching its maximum
                    // sets the target experience to 0, which meets the finish condition on the
                    // next frame.
                    if (animLevel == cardData.MaxLevel)
                    {
                        previewExp = 0;
                    }
                    // The bar restarts empty for the new level, and the parameters jump to the new
                    // level's values plus the skill tree bonus.
                    cardDetails.UpdateLevelText(animLevel, animExp, 0);
                    //活力魅力知性
                    cardDetails.UpdateParamsText(
                        trainingInfo.CardParamsList[animLevel - 1].Active + trainingInfo.SkillTreeParams.Active,
                        trainingInfo.CardParamsList[animLevel - 1].Stylish + trainingInfo.SkillTreeParams.Stylish,
                        trainingInfo.CardParamsList[animLevel - 1].Elegant + trainingInfo.SkillTreeParams.Elegant
                    );
                }

                //キャンセルしてアニメーションが終わった場合
                if (isCardEXPAnimEnd)
                {
                    // A skip jumps straight to the target and runs the same finish steps as normal
                    // completion, on the first frame after the tap.
                    animLevel = previewLevel;
                    animExp = 0;
                    skipTrigger.gameObject.SetActive(false);

                    //アニメーション終了
                    isCardEXPAnimStart = false;
                    //カード詳細に戻すために、カード詳細の情報を当てる
                    SetCardLevelUpUI();
                    //レベルアップさせて使用したアイテムのSEを止める
                    if (levelUpSE != null)
                    {
                        SoundManager.Stop(levelUpSE);
                    }
                    //カード詳細に切り替え
                    cardDetails.ChangeCardDetailsOptionType(CardDetailsOptionType.Details);
                }
            }
        }

        /// <summary>
        /// アイテムを使用できるかチェック
        /// </summary>
        /// <returns></returns>
        private bool IsSelectItems()
        {
            // Returns true at the first row with a positive count, and false when there are no
            // rows or all counts are zero.
            for (var i = 0; i < itemContents.Length; i++)
            {
                if (itemContents[i].UseItemCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// カード育成のデータ
        /// </summary>
        [Serializable]
        public class UseItem
        {
            /// <summary>
            /// The field names become the JSON keys, so renaming them changes the request body.
            /// </summary>
            public int item_id;
            public int use_num;

            public UseItem(int ItemID, int UseNum)
            {
                item_id = ItemID;
                use_num = UseNum;
            }
        }

        /// <summary>
        /// 使用するアイテムの配列
        /// </summary>
        [Serializable]
        public class UseItemArray
        {
            public UseItem[] useItem;

            public UseItemArray()
            {
            }

            /// <summary>
            /// When the garbage collector finalizes the object, each entry and then the array
            /// reference are cleared.
            /// </summary>
            ~UseItemArray()
            {
                for (int i = 0; i < useItem.Length; i++)
                {
                    useItem[i] = null;
                }
                useItem = null;
            }
        }

        /// <summary>
        /// スキルツリーのパラメーターのデータクラス
        /// </summary>
        private class SkillTreeParamsData
        {
            public SkillTreeParamsData(int active, int stylish, int elegant)
            {
                Active = active;
                Stylish = stylish;
                Elegant = elegant;
            }

            public int Active { get; set; }

            public int Stylish { get; set; }

            public int Elegant { get; set; }
        }

        /// <summary>
        /// カードのパラメーターのデータクラス
        /// </summary>
        private class CardParamsData
        {
            public CardParamsData(int level, int exp, int active, int stylish, int elegant)
            {
                Level = level;
                Exp = exp;
                Active = active;
                Stylish = stylish;
                Elegant = elegant;
            }

            public int Level { get; set; }

            /// <summary>
            /// Holds the response's NextExp, the experience needed to leave this level.
            /// </summary>
            public int Exp { get; set; }

            public int Active { get; set; }

            public int Stylish { get; set; }

            public int Elegant { get; set; }
        }

        /// <summary>
        /// 情報を調整する
        /// </summary>
        private class TrainingInfo
        {
            public TrainingInfo()
            {
            }
            /// <summary>
            /// レスポンスで送られてきたアイテムのリスト
            /// </summary>
            public ItemData[] TrainingItemList { get; set; }

            /// <summary>
            /// レスポンスで送られてきたスキルツリーのパラメーター
            /// </summary>
            public SkillTreeParamsData SkillTreeParams { get; set; }

            /// <summary>
            /// レスポンスで送られてきた現在のカードのパラメーター
            /// </summary>
            public CardParamsData[] CardParamsList { get; set; }
        }

        /// <summary>
        /// The buttons, the decide button's state and the experience animation joined once.
        /// </summary>
        private void Start()
        {
            // The subscriptions are made once in Start and tied to this component, so they stay in
            // place when Initialize reopens the panel.
            cancelButton.OnClickAsObservable().Subscribe(TapCancelButton).AddTo(this);
            closeTrigger.OnClickAsObservable().Subscribe(TapCloseTrigger).AddTo(this);
            decideButton.OnClickAsObservable().Subscribe(TapDecideButton).AddTo(this);
            skipTrigger.OnClickAsObservable().Subscribe(TapSkipTrigger).AddTo(this);
            // The isUseItem flag is polled every frame, and the decide button's interactable state
            // follows whenever it changes.
            this.ObserveEveryValueChanged(SelectIsUseItem).Subscribe(ChangeDecideButtonInteractable).AddTo(this);
            // The experience animation advances each frame only while isCardEXPAnimStart is set.
            this.UpdateAsObservable().Where(IsCardEXPAnimStarted).Subscribe(UpdateCardEXPAnim).AddTo(this);
        }

        /// <summary>
        /// 閉じるをアクティブにするかどうか
        /// </summary>
        public void SetActiveCloseTrigger(bool isActive)
        {
            // CardDetails calls this with the panel's own visibility.
            closeTrigger.gameObject.SetActive(isActive);
        }

        private void OnDestroy()
        {
            cardData = null;
            trainingInfo = null;
            levelUpSE = null;
        }

        /// <summary>
        /// キャンセルボタンを押したとき
        /// </summary>
        /// <param name="_"></param>
        private void TapCancelButton(UniRx.Unit _)
        {
            // Returns to Details, which hides this panel and refreshes the details; the selected
            // counts are not sent.
            cardDetails.ChangeCardDetailsOptionType(CardDetailsOptionType.Details);
        }

        /// <summary>
        /// 閉じるトリガーを押したとき
        /// </summary>
        /// <param name="_"></param>
        private void TapCloseTrigger(UniRx.Unit _)
        {
            // Behaves the same as the cancel button.
            cardDetails.ChangeCardDetailsOptionType(CardDetailsOptionType.Details);
        }

        /// <summary>
        /// 決定ボタンを押したとき
        /// </summary>
        /// <param name="_"></param>
        private void TapDecideButton(UniRx.Unit _)
        {
            OnClickUseItem();
        }

        /// <summary>
        /// アイテムを使用するかどうかを監視する値
        /// </summary>
        /// <param name="_"></param>
        /// <returns></returns>
        private bool SelectIsUseItem(Training _)
        {
            return isUseItem;
        }

        /// <summary>
        /// 決定ボタンを押せるかどうか切り替える
        /// </summary>
        /// <param name="isUse"></param>
        private void ChangeDecideButtonInteractable(bool isUse)
        {
            decideButton.interactable = isUse;
        }

        /// <summary>
        /// スキップトリガーを押したとき
        /// </summary>
        /// <param name="_"></param>
        private void TapSkipTrigger(UniRx.Unit _)
        {
            // Only sets the flag; OnCardEXPAnim finishes on its next frame.
            isCardEXPAnimEnd = true;
        }

        /// <summary>
        /// EXPアニメーションが始まっているか
        /// </summary>
        /// <param name="_"></param>
        /// <returns></returns>
        private bool IsCardEXPAnimStarted(UniRx.Unit _)
        {
            return isCardEXPAnimStart;
        }

        /// <summary>
        /// EXPアニメーションを更新する
        /// </summary>
        /// <param name="_"></param>
        private void UpdateCardEXPAnim(UniRx.Unit _)
        {
            OnCardEXPAnim();
        }
    }
}
