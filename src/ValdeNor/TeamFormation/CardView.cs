using ValdeNor.Card;
using ValdeNor.SoulLink;
using ValdeNor.Team;
using System;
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

        public void SetCardView(DancerData data, Action<CardData> onClickCard)
        {
            var card = data.GetCardData();
            cardNameText.text = card.GetOnlyCardName();
            cardSettingL.SetCard(card, onClickCard, false, true);

            // The illustration button is only enabled when the card reports a changed
            // illustration.
            changeIllustButton.interactable = card.IsIllustChanged;
        }
    }
}
