/*
 * Asks the player to pick an age bracket with three buttons, confirms the choice in a yes/no
 * dialog, and returns the bracket as the popup's integer result. OnStart wires each button to
 * store a bracket code and open the dialog. An answer of 1 triggers ClosePopup, which plays the
 * close animation and then pushes the stored code into bgp and completes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.UI.Common;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	public class AgeVerificationPopup : PopupBase
	{
		[SerializeField] private Button underSixteenButton = null;
		[SerializeField] private Button underTwentyButton = null;
		[SerializeField] private Button overTwentyButton = null;
		/// <summary>
		/// Bracket code 1, 2 or 3, set by the last button pressed. It is read only when the dialog
		/// answers, so pressing another button before answering replaces it.
		/// </summary>
		private int ageType = 0;

		private void CreateDialog(string message)
		{
			PopupDialog dialog = PopupManager.Instance.CreateDefaultDialog();
			dialog.OpenYesNo(
				LocalizeTextManager.GetText(TextType.Shop.AgeVerification), 
				message, 
				LocalizeTextManager.GetText(TextType.Common.OK), 
				LocalizeTextManager.GetText(TextType.Common.Cancel), 
				true, false)
				.Subscribe(x =>
				{
					// Only answer 1 closes the popup; any other answer leaves it open for another
					// choice.
					if (x == 1)
					{
						ClosePopup(ageType);
					}
				}).AddTo(this);
		}

		private void ClosePopup(int type)
		{
			popAnim.Close().Subscribe(_ => 
			{
				bgp.OnNext(type);
				bgp.OnCompleted();
			}).AddTo(this);
		}

		public override IObservable<int> OnStart()
		{
			var result = base.OnStart();

			//16歳未満
			underSixteenButton.OnClickAsObservable().Subscribe(_ => 
			{
				string message = string.Format(LocalizeTextManager.GetText(TextType.Shop.AgeVerificationDescription), LocalizeTextManager.GetText(TextType.Shop.UnderSixteen));
				ageType = 1;
				CreateDialog(message);
			}).AddTo(this);

			//20歳未満
			underTwentyButton.OnClickAsObservable().Subscribe(_ =>
			{
				string message = string.Format(LocalizeTextManager.GetText(TextType.Shop.AgeVerificationDescription), LocalizeTextManager.GetText(TextType.Shop.UnderTwenty));
				ageType = 2;
				CreateDialog(message);
			}).AddTo(this);

			//20歳以上
			overTwentyButton.OnClickAsObservable().Subscribe(_ =>
			{
				string message = string.Format(LocalizeTextManager.GetText(TextType.Shop.AgeVerificationDescription), LocalizeTextManager.GetText(TextType.Shop.OverTwenty));
				ageType = 3;
				CreateDialog(message);
			}).AddTo(this);

			return result;
		}
	}
}
