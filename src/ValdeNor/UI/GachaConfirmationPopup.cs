/*
 * Builds the confirmation for a gacha draw paid with stars or a ticket and reports the user's
 * choice. Init hides the panels, shows one panel for the case, and sets gachaConfirmType, which
 * the Yes button emits after the close animation. When the star balance is short it shows a
 * shortfall panel and switches the result to PurchaseStar. The close button completes without a
 * value.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using UnityEngine.Events;
using ValdeNor.LocalizeText;
using ValdeNor.Gacha;
using System.Linq;
using ValdeNor.User;

namespace ValdeNor.UI
{
	public class GachaConfirmationPopup : PopupBaseCustom<GachaConfirmType>
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Text titleText;

		[Space]
		[SerializeField]
		private GameObject confirmStarObj;
			[SerializeField]
			private Text confirmStarText;
			[SerializeField]
			private Text confirmUseStarText;
			[SerializeField]
			private Text confirmStarObjText;

		[Space]
		[SerializeField]
		private GameObject confirmPaidStarObj;
			[SerializeField]
			private Text confirmPaidStarText;
			[SerializeField]
			private Text confirmUsePaidStarText;
			[SerializeField]
			private Text confirmPaidStarObjText;

		[Space]
		[SerializeField]
		private GameObject confirmTicketObj;
			[SerializeField]
			private Text confirmTicketNameText;
			[SerializeField]
			private Text confirmTicketText;
			[SerializeField]
			private Text confirmUseTicketText;
			[SerializeField]
			private Text confirmTicketObjText;

		[Space]
		[SerializeField]
		private GameObject notEnoughStarObj;
			[SerializeField]
			private Text notEnoughStarText;
			[SerializeField]
			private Text notEnoughNeedStarText;

		[Space]
		[SerializeField]
		private GameObject notEnoughPaidStarObj;
			[SerializeField]
			private Text notEnoughPaidStarText;
			[SerializeField]
			private Text notEnoughNeedPaidStarText;

		/// <summary>
		/// The value emitted on Yes; it stays PlayGacha unless a star balance check in Init fails.
		/// </summary>
		private GachaConfirmType gachaConfirmType;

		public GachaConfirmationPopup Init(int costValue, bool isPaidOnly, CostType costType, string title, int ticketID, GachaCountType countType, bool hideCloseButton = false)
		{
			confirmStarObj.SetActive(false);
			confirmTicketObj.SetActive(false);
			notEnoughStarObj.SetActive(false);
			notEnoughPaidStarObj.SetActive(false);

			gachaConfirmType = GachaConfirmType.PlayGacha;

			//回数
			int count = countType == GachaCountType.Once ? 1 : 10;

			if (costType == CostType.Star)
			{
				// Two balances can be checked: without isPaidOnly the total StarSum must cover
				// costValue, and with it only PaidStarValue must. For example, StarSum 80 against
				// costValue 100 shows the shortfall panel with 80 and 100 and sets PurchaseStar.
				if (!isPaidOnly && UserMaster.UserData.StarSum < costValue)
				{
					titleText.text = LocalizeTextManager.GetText(TextType.Gacha.ConfirmationNotEnoughStar);
					gachaConfirmType = GachaConfirmType.PurchaseStar;

					notEnoughStarObj.SetActive(true);
					notEnoughStarText.text = UserMaster.UserData.StarSum.ToString();
					notEnoughNeedStarText.text = costValue.ToString();
				}
				else if (isPaidOnly && UserMaster.UserData.PaidStarValue < costValue)
				{
					titleText.text = LocalizeTextManager.GetText(TextType.Gacha.ConfirmationNotEnoughStar);
					gachaConfirmType = GachaConfirmType.PurchaseStar;

					notEnoughPaidStarObj.SetActive(true);
					notEnoughPaidStarText.text = UserMaster.UserData.PaidStarValue.ToString();
					notEnoughNeedPaidStarText.text = costValue.ToString();
				}
				else
				{
					// The balance is enough, so the caller's title and the confirm panel for that
					// balance are shown with the held amount and the cost.
					titleText.text = title;
					if (!isPaidOnly)
					{
						confirmStarObj.SetActive(true);
						confirmStarText.text = UserMaster.UserData.StarSum.ToString();
						confirmUseStarText.text = costValue.ToString();
						confirmStarObjText.text =  string.Format(LocalizeTextManager.GetText(TextType.Gacha.ConfirmationStar), count);
					}
					else
					{
						confirmPaidStarObj.SetActive(true);
						confirmPaidStarText.text = UserMaster.UserData.PaidStarValue.ToString();
						confirmUsePaidStarText.text = costValue.ToString();
						confirmPaidStarObjText.text =  string.Format(LocalizeTextManager.GetText(TextType.Gacha.ConfirmationPaidStar), count);
					}
				}
			}
			else if (costType == CostType.Ticket)
			{
				titleText.text = title;

				confirmTicketObj.SetActive(true);

				// ticketID is expected to match an entry of GachaManager's TicketList; the name
				// and held count shown below come from that item.
				Item.ItemData item = SingletonMonoBehaviour<Gacha.GachaManager>.Instance.TicketList.FirstOrDefault(t => t.ItemID == ticketID);

				confirmTicketNameText.text = item.ItemName;
				confirmTicketText.text = item.ItemCount.ToString();
				confirmUseTicketText.text = costValue.ToString();
				confirmTicketObjText.text =  string.Format(LocalizeTextManager.GetText(TextType.Gacha.ConfirmationTicket), count);;
			}

			// This only hides the button; passing false leaves it as it already is.
			if (hideCloseButton)
			{
				closeButton.gameObject.SetActive(false);
			}

			return this;
		}

		/// <summary>Yes sends the confirmed choice (draw, or buy stars), the close button only closes.</summary>
		protected override void OnSetClickEvent()
		{
			// The result is pushed only after the close animation finishes, so subscribers see
			// either one value followed by completion (Yes) or completion alone (close).
			// AddTo(this) ties each subscription to this popup's lifetime.
			okButton.OnClickAsObservable().Subscribe(__ => popAnim.Close().Subscribe(_ => { result.OnNext(gachaConfirmType); result.OnCompleted(); }).AddTo(this)).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(__ => popAnim.Close().Subscribe(_ => result.OnCompleted()).AddTo(this)).AddTo(this);
		}
	}
}
