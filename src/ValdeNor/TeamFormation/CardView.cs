/*
 * Shows a dancer's card: its name, the card setting that is given the click callback, and the
 * illustration-change button. That button is enabled only when the card's IsIllustChanged is true,
 * and IllustButtonOnClick exposes its clicks as a stream for the caller to subscribe to.
 */
using ValdeNor.Card;
using ValdeNor.SoulLink;
using ValdeNor.Team;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.TeamFormation
{
    public class CardView : MonoBehaviour
    {
        [SerializeField]
        private Button changeIllustButton;
        [SerializeField]
        private Text cardNameText;
        [SerializeField]
        private CardSetting cardSettingL;

        /// <summary>イラスト変更ボタンのクリック</summary>
        public IObservable<Unit> IllustButtonOnClick()
        {
            return changeIllustButton.OnClickAsObservable();
        }

        public void SetCardView(DancerData data, Action<CardData> onClickCard)
        {
            var card = data.GetCardData();
            cardNameText.text = card.GetOnlyCardName();
            cardSettingL.SetCard(card, onClickCard, false, true);

            changeIllustButton.interactable = card.IsIllustChanged;
        }
    }
}
