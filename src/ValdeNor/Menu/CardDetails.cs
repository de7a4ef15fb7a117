/*
 * Shows one card's details on a menu child scene and hosts the training panel that levels the card
 * up. Init reads the card id from the scene data, wires the four buttons and fills every text from
 * CardManager through SetCardDetails. Switching between the Details and Training option types goes
 * through ChangeCardDetailsOptionType, which hides the old panel, shows the new one and refreshes
 * the details when returning to Details. While training, the Training panel writes its previews
 * and animation straight into this screen through the public Update methods and the exposed texts
 * and bar. SetCardDetails later overwrites them with the stored card's values.
 */
using CommonEnums;
using VELBEVEX.Network;
using ValdeNor.Card;
using ValdeNor.Dialog;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// カードの詳細
    /// </summary>
    public class CardDetails : MenuChildScene
    {
        /// <summary>
        /// カードの育成
        /// </summary>
        [SerializeField]
        private Training training;

        /// <summary>
        /// レベルアップボタン
        /// </summary>
        [SerializeField]
        private Button levelupButton;

        /// <summary>
        /// スキルツリーを解放ボタン
        /// </summary>
        [SerializeField]
        private Button skillTreeButton;

        /// <summary>
        /// カードチェンジボタン
        /// </summary>
        [SerializeField]
        private Button changeCardImageButton;
        /// <summary>
        /// カードL
        /// </summary>
        [SerializeField]
        private CardSetting cardL;
        /// <summary>
        /// カードLL
        /// </summary>
        [SerializeField]
        private CardSetting cardLL;
        /// <summary>
        /// Button shown when the enlarged card is opened by a tap on the large card; tapping it
        /// runs TapCardCloseTrigger, which deactivates it again.
        /// </summary>
        [SerializeField]
        private Button cardLLTrigger;

        /// <summary>
        /// センタースキル名
        /// </summary>
        [SerializeField]
        private Text centerSkillName;
        /// <summary>
        /// センタースキル詳細
        /// </summary>
        [SerializeField]
        private Text centerSkillDescription;

        /// <summary>
        /// カード画像
        /// </summary>
        [SerializeField]
        private CardSetting faceIcon;

        /// <summary>
        /// カード名
        /// </summary>
        [SerializeField]
        private Text cardName;

        /// <summary>
        /// キャラクター名
        /// </summary>
        [SerializeField]
        private Text charaName;

        /// <summary>
        /// 現在のレベル
        /// </summary>
        [SerializeField]
        private Text cardLevel;
        /// <summary>
        /// Exposes the level text to other scripts; UpdateLevelText also writes it.
        /// </summary>
        public Text CardLevel { get { return cardLevel; } }

        /// <summary>
        /// 現在の最大レベル
        /// </summary>
        [SerializeField]
        private Text maxCardLevel;

        /// <summary>
        /// 次のレベルになるための経験値
        /// </summary>
        [SerializeField]
        private Text nextExpValue;
        /// <summary>
        /// Training's experience animation writes the remaining-experience count here directly
        /// every frame.
        /// </summary>
        public Text NextExpValue { get { return nextExpValue; } }

        /// <summary>
        /// 経験値バー
        /// </summary>
        [SerializeField]
        private Image expBar;
        /// <summary>
        /// Training grows this bar's fill each frame during the experience animation and reads the
        /// fill back to derive the shown experience.
        /// </summary>
        public Image ExpBar { get { return expBar; } }

        /// <summary>
        /// スキルツリー解放率
        /// </summary>
        [SerializeField]
        private Text skillTreeRatio;

        /// <summary>
        /// 限界突破数
        /// </summary>
        [SerializeField]
        private Text breakLimitNum;

        /// <summary>
        /// 活力
        /// </summary>
        [SerializeField]
        private Text active;

        /// <summary>
        /// 魅力
        /// </summary>
        [SerializeField]
        private Text stylish;

        /// <summary>
        /// 知性
        /// </summary>
        [SerializeField]
        private Text elegant;

        /// <summary>
        /// 活力_レベルアップ後
        /// </summary>
        [SerializeField]
        private Text afterActive;

        /// <summary>
        /// 魅力_レベルアップ後
        /// </summary>
        [SerializeField]
        private Text afterStylish;

        /// <summary>
        /// 知性_レベルアップ後
        /// </summary>
        [SerializeField]
        private Text afterElegant;

        /// <summary>
        /// カードデータ
        /// </summary>
        private CardData cardData;

        /// <summary>
        /// カードID
        /// </summary>
        private int cardID = 1;

        /// <summary>
        /// カード詳細メニューの種類
        /// </summary>
        private CardDetailsOptionType cardDetailsOptionType;

        /// <summary>
        /// プレビュー時のテキストカラー
        /// </summary>
        [Header("レベルアップのプレビュー時のカラー")]
        [SerializeField]
        private Color previewColor;

        /// <summary>
        /// Filled once in Init from previewColor as a "#RRGGBB" string and placed in rich-text
        /// color tags for every preview value.
        /// </summary>
        private string previewColorCode = string.Empty;

        /// <summary>
        /// 初期化: the card of CardDetailsData, its details shown and the training panel closed
        /// </summary>
        public override void Init(System.Action initEndEvent = null)
        {
            // Without CardDetailsData as scene data the card id keeps its default of 1.
            if (SceneData is CardDetailsData) cardID = ((CardDetailsData)SceneData).CardID;
            // Each channel is scaled to 0–255, truncated and written as two hex digits, and alpha
            // is dropped; r=1, g=0.5, b=0 gives 255, 127, 0 and "#FF7F00".
            previewColorCode = string.Format("#{0:X2}{1:X2}{2:X2}", (int)(previewColor.r * 255), (int)(previewColor.g * 255), (int)(previewColor.b * 255));
            // Each subscription is tied to this component with AddTo, so it ends when the
            // component is destroyed.
            levelupButton.OnClickAsObservable().Subscribe(DoReinforcement).AddTo(this);
            skillTreeButton.OnClickAsObservable().Subscribe(DoSkillTree).AddTo(this);
            changeCardImageButton.OnClickAsObservable().Subscribe(TapCardChangeButton).AddTo(this);
            cardLLTrigger.OnClickAsObservable().Subscribe(TapCardCloseTrigger).AddTo(this);
            // The enlarged-card close trigger starts hidden until a card is tapped.
            cardLLTrigger.gameObject.SetActive(false);
            // Hides the training panel and its close trigger so the screen opens on the details.
            ShowOptionType(CardDetailsOptionType.Training, false);
            // The details are filled before initEndEvent is handed to base.Init.
            SetCardDetails();
            base.Init(initEndEvent);
        }

        /// <summary>
        /// カード詳細をセットする
        /// </summary>
        public void SetCardDetails()
        {
            // Re-reads the card on each call, so after training it shows the values CardManager
            // stored from the response.
            cardData = CardManager.Instance.GetCardData(cardID);
            // The large card gets OnClickCard as its tap action, which opens the enlarged view.
            cardL.SetCard(cardData, OnClickCard);
            faceIcon.SetCard(cardData);
            centerSkillName.text = cardData.CenterSkillName;
            centerSkillDescription.text = cardData.CenterSkillDescription;
            cardName.text = cardData.GetOnlyCardName();
            charaName.text = CommonEnums.CommonEnums.GetCharacterFullName((CommonEnums.CharacterID)cardData.CharacterID);
            cardLevel.text = cardData.CardLevel.ToString();
            maxCardLevel.text = cardData.MaxLevel.ToString();
            // Remaining experience and bar fill both come from Exp and NeedExp; for Exp 30 and
            // NeedExp 120 the text shows 90 and the bar is a quarter full.
            nextExpValue.text = (cardData.NeedExp - cardData.Exp).ToString();
            expBar.fillAmount = (float)cardData.Exp / cardData.NeedExp;
            // The open rate is shown with a percent sign, so 40 becomes "40%".
            skillTreeRatio.text = string.Format("{0}%", cardData.SkillTreeOpenRate);
            breakLimitNum.text = cardData.BreakthroughLimit.ToString();
            active.text = cardData.Active.ToString();
            stylish.text = cardData.Stylish.ToString();
            elegant.text = cardData.Elegant.ToString();
            // The after-level-up values are shown only while Training previews selected items, so
            // they are hidden whenever the details are refreshed.
            afterActive.gameObject.SetActive(false);
            afterStylish.gameObject.SetActive(false);
            afterElegant.gameObject.SetActive(false);
            // The illustration switch can be pressed only when the card data reports
            // IsIllustChanged.
            changeCardImageButton.interactable = cardData.IsIllustChanged;
        }

        /// <summary>
        /// カードをタップしたときに拡大表示する
        /// </summary>
        /// <param name="data"></param>
        private void OnClickCard(CardData data)
        {
            // The enlarged card shows the same illustration variant that the large card currently
            // shows.
            cardLL.ChangeCardIllust(data, cardL.IsIllustChanged);
            cardLLTrigger.gameObject.SetActive(true);
        }

        /// <summary>
        /// CardDetailsメニューのタイプを変更する
        /// </summary>
        /// <param name="next"></param>
        public void ChangeCardDetailsOptionType(CardDetailsOptionType next)
        {
            // The current panel is hidden and the next one shown before the per-type handling, so
            // the Details refresh runs after the training panel is gone.
            ChangeShowOptionType(this.cardDetailsOptionType, next);
            this.OnCardDetailsOptionType();
        }

        /// <summary>
        /// メニューのタイプに応じた処理
        /// </summary>
        private void OnCardDetailsOptionType()
        {
            // Only Details has work here: it reloads the card so values changed by training
            // appear; Training needs nothing because DoReinforcement has already set the panel up.
            switch (cardDetailsOptionType)
            {
                case CardDetailsOptionType.Details:
                    //カード詳細を更新
                    SetCardDetails();
                    break;
                case CardDetailsOptionType.Training:
                    break;
            }
        }

        /// <summary>
        /// TrainingのActiveで表示に変更する 前と後
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        private void ChangeShowOptionType(CardDetailsOptionType before, CardDetailsOptionType after)
        {
            ShowOptionType(before, false);
            ShowOptionType(after, true);
            // The type is stored last; the next ChangeCardDetailsOptionType call uses it as the
            // panel to hide.
            cardDetailsOptionType = after;
        }

        /// <summary>
        /// Trainingを表示に変更する
        /// </summary>
        /// <param name="isShow"></param>
        private void ShowOptionType(CardDetailsOptionType storyOptionType, bool isShow)
        {
            // Details has no panel of its own to toggle; Training switches its panel and its close
            // trigger together.
            switch (storyOptionType)
            {
                case CardDetailsOptionType.Details:
                    break;
                case CardDetailsOptionType.Training:
                    training.gameObject.SetActive(isShow);
                    training.SetActiveCloseTrigger(isShow);
                    break;
            }
        }

        /// <summary>
        /// レベルのテキスト変更
        /// </summary>
        /// <param name="level"></param>
        /// <param name="leftExp"></param>
        /// <param name="fill"></param>
        /// <param name="isPreview"></param>
        public void UpdateLevelText(int level, int leftExp, float fill, bool isPreview = false)
        {
            // In preview mode the number is wrapped in a rich-text color tag, e.g.
            // <color=#FF7F00>12</color>; otherwise it is plain text.
            cardLevel.text = isPreview ? string.Format("<color={0}>{1}</color>", previewColorCode, level) : level.ToString();
            nextExpValue.text = isPreview ? string.Format("<color={0}>{1}</color>", previewColorCode, leftExp) : leftExp.ToString();
            expBar.fillAmount = fill;
        }

        /// <summary>
        /// 数値表示テキスト
        /// </summary>
        /// <param name="active"></param>
        /// <param name="stylish"></param>
        /// <param name="elegant"></param>
        public void UpdateParamsText(int active, int stylish, int elegant)
        {
            // Writes the current parameters; the bracketed preview values are written separately
            // by UpdatePreviewParamsText.
            this.active.text = active.ToString();
            this.stylish.text = stylish.ToString();
            this.elegant.text = elegant.ToString();
        }

        /// <summary>
        /// レベルアップ後の数値表示テキスト
        /// </summary>
        /// <param name="active"></param>
        /// <param name="stylish"></param>
        /// <param name="elegant"></param>
        public void UpdatePreviewParamsText(int active, int stylish, int elegant)
        {
            // Preview values appear in parentheses and the preview color, e.g. (150), beside the
            // current values.
            this.afterActive.text = string.Format("<color={0}>({1})</color>", this.previewColorCode, active);
            this.afterStylish.text = string.Format("<color={0}>({1})</color>", this.previewColorCode, stylish);
            this.afterElegant.text = string.Format("<color={0}>({1})</color>", this.previewColorCode, elegant);
        }

        /// <summary>
        /// レベルアップ後の数値表示テキストを表示するかどうか
        /// </summary>
        /// <param name="isActive"></param>
        public void ActivePreviewParamsText(bool isActive)
        {
            // The three preview texts are always shown or hidden together.
            afterActive.gameObject.SetActive(isActive);
            afterStylish.gameObject.SetActive(isActive);
            afterElegant.gameObject.SetActive(isActive);
        }

        private void OnDestroy()
        {
            // Drops the card reference when the scene object is destroyed.
            cardData = null;
        }
        /// <summary>
        /// 育成
        /// </summary>
        /// <param name="_"></param>
        private void DoReinforcement(UniRx.Unit _)
        {
          // Requests the card's training info; the panel opens only when the response arrives, so
          // nothing changes on screen until then.
          var cardStory = new CardTrainingInfo(cardID);
            cardStory.OnRequestAsObservable()
                .Subscribe(nwData =>
                {
                    // Training builds its item rows from the response before the switch shows the
                    // panel.
                    training.Initialize(cardID, nwData);
                    ChangeCardDetailsOptionType(CardDetailsOptionType.Training);
                }).AddTo(this);
        }
        /// <summary>
        /// スキルツリーを解放
        /// </summary>
        /// <param name="_"></param>
        private void DoSkillTree(UniRx.Unit _)
        {
            // Passes the displayed card's id and the SkillTree scene to the child scene change.
            SkillTreeSceneData data = new SkillTreeSceneData(cardData.CardID, Scenes.SkillTree);
            ChangeChildScene(Scenes.SkillTree, data);
        }
        /// <summary>
        /// カードのチェンジ
        /// </summary>
        /// <param name="_"></param>
        private void TapCardChangeButton(UniRx.Unit _)
        {
            // Switches the large card's illustration; OnClickCard reads cardL.IsIllustChanged, so
            // the enlarged view follows the same choice when next opened.
            cardL.ChangeCardIllust();
        }
        /// <summary>
        /// カード拡大を非表示にする
        /// </summary>
        /// <param name="_"></param>
        private void TapCardCloseTrigger(UniRx.Unit _)
        {
            // Only the trigger button's object is deactivated here.
            cardLLTrigger.gameObject.SetActive(false);
        }
    }
}
