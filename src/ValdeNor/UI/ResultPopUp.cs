/*
 * Shows one of three result popups (rank up, card level up or soul-link level up), chosen by which
 * Initialize overload is called. Each overload plays its own sound effect, activates its own
 * panel, fills the before and after texts and returns this so the call can be chained. A tap on
 * the button runs the inherited close animation, then sends 1 to the inherited bgp and completes
 * it.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using CRI.Adx2;
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Menu;


namespace ValdeNor.UI
{
    public class ResultPopup : PopupBase
    {
        [SerializeField] private GameObject rankUp;
        [SerializeField] private GameObject cardLevelUp;
        [SerializeField] private GameObject soulLinkLevelUp;

        [SerializeField] private Button tapButton;

        [SerializeField] private Text beforeRank;
        [SerializeField] private Text afterRank;

        [SerializeField] private CardSetting cardSetting;
        [SerializeField] private Text cardName;
        [SerializeField] private Text beforeLevel;
        [SerializeField] private Text afterLevel;

        [SerializeField] private Text beforeActive;
        [SerializeField] private Text afterActive;
        [SerializeField] private Text beforeStylish;
        [SerializeField] private Text afterStylish;
        [SerializeField] private Text beforeElegant;
        [SerializeField] private Text afterElegant;

        [SerializeField] private Image myIcon;
        [SerializeField] private Image targetIcon;
        [SerializeField] private Text beforeSoulLinkLevel;
        [SerializeField] private Text afterSoulLinkLevel;





        /// <summary>
        /// Fed with BridgeResultData.RankUpData. Only the rank-up panel is turned on; the other
        /// panels are left in whatever active state they already had.
        /// </summary>
        public ResultPopup Initialize(RankUpData data)
        {
            //ランクアップのSE
            SoundManager.PlaySe("SE_SYS_TELOP_RANK_UP");
            rankUp.SetActive(true);
            beforeRank.text = data.BeforeRank.ToString();
            afterRank.text = data.AfterRank.ToString();

            return this;
        }

        public ResultPopup Initialize(CardLevelUpData data)
        {
            //カードレベルアップのSE
            SoundManager.PlaySe("SE_SYS_TELOP_CARD_LVUP");
            cardLevelUp.SetActive(true);

            // The card image and every before text come from the record's own copy of the
            // pre-level-up card, while every after text comes from the record's after fields.
            cardSetting.SetCard(data.BeforeCardData, null, false, true);
            cardName.text = data.BeforeCardData.CardName;
            beforeLevel.text = data.BeforeCardData.CardLevel.ToString();
            beforeActive.text = data.BeforeCardData.Active.ToString();
            beforeStylish.text = data.BeforeCardData.Stylish.ToString();
            beforeElegant.text = data.BeforeCardData.Elegant.ToString();

            afterLevel.text = data.AfterLevel.ToString();
            afterActive.text = data.AfterActive.ToString();
            afterStylish.text = data.AfterStylish.ToString();
            afterElegant.text = data.AfterElegant.ToString();

            return this;
        }

        public ResultPopup Initialize(SoulLinkLevelUpData data)
        {
            // Unlike the other two overloads, this one stops any playing voice before its sound
            // effect.
            SoundManager.Stop(SoundCategory.VOICE);
            SoundManager.PlaySe("SE_SYS_TELOP_SOUL_LVUP");
            soulLinkLevelUp.SetActive(true);
            CharacterManager.Instance.LoadCharaIcon(data.MyCharaID, myIcon);
            CharacterManager.Instance.LoadCharaIcon(data.TargetCharaID, targetIcon);

            beforeSoulLinkLevel.text = data.BeforeLevel.ToString();
            afterSoulLinkLevel.text = data.AfterLevel.ToString();
            return this;
        }

        /// <summary> タップで閉じる </summary>
        protected override void InitializeUI()
        {
            // AddTo(this) ties the click subscription to this component, so it is disposed when
            // the component is destroyed.
            tapButton.OnClickAsObservable().Subscribe(OnTapClose).AddTo(this);
        }

        private void OnTapClose(Unit unit)
        {
            //アニメーション終了後
            popAnim.Close().Subscribe(_ =>
            {
                // bgp is skipped when null; otherwise it receives 1 and is then completed, so
                // subscribers see exactly one value after the close animation.
                if (bgp != null)
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
