/*
 * Turns clicks on one dancer's status and card panels into a single callback. SetDancerUI records
 * the IDs and fills both views with this controller's own click handlers, while Start subscribes
 * to the costume and illustration buttons for as long as this component lives. Every handler ends
 * in OnClick, which passes the whole controller to the action given by SetButtonAction.
 */
using UnityEngine;
using UniRx;
using ValdeNor.Card;
using ValdeNor.Team;
using ValdeNor.Character;
using System;
using CommonEnums;

namespace ValdeNor.TeamFormation
{
    public class SelectDancerController : MonoBehaviour
    {
        [SerializeField] private StatusView statusView;
        [SerializeField] private CardView cardView;

        public int SelectCardID { get; private set; }
        public int PostID { get; private set; }
        public CharacterID CharaID { get; private set; }
        public SelectDancerOnClick SelectDancerOnClick { get; private set; }

        private Action<SelectDancerController> buttonAction;

        private void Start()
        {
            statusView.CostumeButtonOnClick().Subscribe(_ =>
            {
                OnClickCostume();
            }).AddTo(this);

            cardView.IllustButtonOnClick().Subscribe(_ =>
            {
                OnClickIllust();
            }).AddTo(this);
        }

        public void SetPostID(int postID)
        {
            PostID = postID;
        }

        public void SetDancerUI(DancerData data)
        {
            SelectCardID = data.CardID;
            CharaID = data.GetCharacterData().CharacterID;
            statusView.SetStatusView(data, OnClickCard, OnClickKillerTrick);
            cardView.SetCardView(data, OnClickCard);
        }

        public void SetButtonAction(Action<SelectDancerController> buttonAction)
        {
            this.buttonAction = buttonAction;
        }

        /// <summary>
        /// Shows the status panel, the card panel, or neither for any other enum value; the two are
        /// never active together.
        /// </summary>
        public void ShowSwithingView(DisplaySwitchingView view)
        {
            statusView.gameObject.SetActive(view == DisplaySwitchingView.Status);
            cardView.gameObject.SetActive(view == DisplaySwitchingView.Card);
        }

        /// <summary>
        /// The defaulted parameter lets this method be passed as an Action&lt;CardData&gt;; the
        /// card data itself is never read.
        /// </summary>
        private void OnClickCard(CardData cardData = null)
        {
            OnClick(SelectDancerOnClick.Card);
        }

        private void OnClickKillerTrick(KillerTrick killerTrick = null)
        {
            OnClick(SelectDancerOnClick.KillerTrick);
        }

        private void OnClickCostume()
        {
            OnClick(SelectDancerOnClick.Costume);
        }

        private void OnClickIllust()
        {
            OnClick(SelectDancerOnClick.Illust);
        }

        /// <summary>
        /// The click kind is stored before the callback runs, so the receiver reads it together
        /// with SelectCardID, PostID and CharaID from the controller. With no action set, a click
        /// only updates this property.
        /// </summary>
        private void OnClick(SelectDancerOnClick select)
        {
            SelectDancerOnClick = select;
            if (buttonAction != null)
            {
                buttonAction(this);
            }
        }
    }
}
