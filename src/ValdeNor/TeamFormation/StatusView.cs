/*
 * Fills the status panel for one dancer: texts from its card data, a level progress bar, the
 * costume name, and a card item and killer-trick item wired to the click callbacks the caller
 * passes in. The costume button is exposed as an observable for the caller to subscribe to.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Card;
using ValdeNor.Character;
using CommonEnums;
using UniRx;
using System;
using ValdeNor.Team;
using ValdeNor.Menu;

namespace ValdeNor.TeamFormation
{
    public class StatusView : MonoBehaviour
    {
        [SerializeField] private CardSetting cardSettingS;
        [SerializeField] private KillerTrickItem killerTrickItem;
        [SerializeField] private Text cardNameText;
        [SerializeField] private Text characterNameText;
        [SerializeField] private Text levelText;
        [SerializeField] private Image progressFilled;
        [SerializeField] private Text activeText;
        [SerializeField] private Text stylishText;
        [SerializeField] private Text elegantText;
        [SerializeField] private Button changeCostumeButton;
        [SerializeField] private Text costumeNameText;

        /// <summary>衣装変更ボタンのクリック</summary>
        public IObservable<Unit> CostumeButtonOnClick()
        {
            return changeCostumeButton.OnClickAsObservable();
        }

        public void SetStatusView(DancerData data, Action<CardData> onClickCard, Action<KillerTrick> onClickKillerTrick)
        {
            // キャラクター情報をカードマスターデータから取得
            CharacterID characterNo = data.GetCharacterData().CharacterID;
            // キャラクター情報をユーザーデータから取得
            CardData cardData = data.GetCardData();

            cardNameText.text = cardData.GetOnlyCardName();
            characterNameText.text = CommonEnums.CommonEnums.GetCharacterFullName(characterNo);
            levelText.text = cardData.CardLevel.ToString();
            // The float cast avoids integer division, so Exp 30 of NeedExp 120 gives 0.25 rather
            // than 0. When NeedExp is 0, a full bar is shown instead of dividing by zero.
            progressFilled.fillAmount = (cardData.NeedExp == 0) ? 1f : (float)cardData.Exp / cardData.NeedExp;
            activeText.text = cardData.Active.ToString();
            stylishText.text = cardData.Stylish.ToString();
            elegantText.text = cardData.Elegant.ToString();

            // コスチューム名
            costumeNameText.text = SingletonMonoBehaviour<CharacterManager>.Instance.GetCostumeData(characterNo, data.CostumeID).CostumeName;

            cardSettingS.SetCard(cardData, onClickCard, false, true);
            killerTrickItem.SetKillerTrickItem(data.GetKillerTrick(), onClickKillerTrick);
        }
    }
}
