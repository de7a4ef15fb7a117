/*
 * Shows a star shortfall dialog. Init picks total stars or paid stars from the user data and fills
 * the matching panel, or fills neither when the holdings cover the need. OK sends one Unit and
 * completes; close completes with no value. Both act after the close animation.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TextType = ValdeNor.LocalizeText.TextType;

namespace ValdeNor.UI
{
	/// <summary>不足しているものをいくら持っているかと不足している数を表示するポップアップのカスタム版</summary>
	public class NotEnoughConfirmationPopup : PopupBaseCustom<Unit>
	{
		[SerializeField] private Button closeButton;

		//OKボタン
		[SerializeField] private Button okButton;

		//タイトルテキスト
		[SerializeField] private Text          titleText;
		[Space][SerializeField] private GameObject notEnoughStarObj;
        
		//所持している数
		[SerializeField] private Text notEnoughStarText;
        
		//何個足りないか
		[SerializeField] private Text notEnoughNeedStarText;
        
		[Space][SerializeField] private GameObject notEnoughPaidStarObj;
        
		//所持している数
		[SerializeField] private Text notEnoughPaidStarText;
        
		//何個足りないか
		[SerializeField] private Text notEnoughNeedPaidStarText;

		//初期化
		public NotEnoughConfirmationPopup Init(int needValue, bool isPaidOnly)
		{
			// Both panels start hidden, so a reused popup never shows the other mode's panel.
			notEnoughStarObj.SetActive(false);
			notEnoughPaidStarObj.SetActive(false);

			// Example: StarSum 30 with needValue 50 shows 30 and 50. The second text gets
			// needValue itself, not the 20 still missing. With 50 or more stars, neither a panel
			// nor the title changes.
			if (!isPaidOnly && ValdeNor.User.UserMaster.UserData.StarSum < needValue)
			{
				titleText.text = ValdeNor.LocalizeText.LocalizeTextManager.GetText(TextType.Gacha.ConfirmationNotEnoughStar);

				notEnoughStarObj.SetActive(true);
				notEnoughStarText.text = ValdeNor.User.UserMaster.UserData.StarSum.ToString();
				notEnoughNeedStarText.text = needValue.ToString();
			}
			else if (isPaidOnly && ValdeNor.User.UserMaster.UserData.PaidStarValue < needValue)
			{
				titleText.text = ValdeNor.LocalizeText.LocalizeTextManager.GetText(TextType.Gacha.ConfirmationNotEnoughStar);

				notEnoughPaidStarObj.SetActive(true);
				notEnoughPaidStarText.text = ValdeNor.User.UserMaster.UserData.PaidStarValue.ToString();
				notEnoughNeedPaidStarText.text = needValue.ToString();
			}

			return this;
		}

		//初期化
		public NotEnoughConfirmationPopup Initialize(string name, int needCount, int possessionCount)
		{
			// This variant always shows the star panel with the given counts and leaves the title
			// unchanged.
			notEnoughStarObj.SetActive(true);
			notEnoughPaidStarObj.SetActive(false);
            
			notEnoughStarText.text = possessionCount.ToString();
			notEnoughNeedStarText.text = needCount.ToString();
            
			return this;
		}

		/// <summary>The close and OK buttons, as the scene joined them.</summary>
		protected override void OnSetClickEvent()
		{
			closeButton.OnClickAsObservable().Subscribe(OnClickClose).AddTo(this);
			okButton.OnClickAsObservable().Subscribe(OnClickOk).AddTo(this);
		}

		private void OnClickClose(Unit a)
		{
			// Callers tell close from OK by whether a value arrived before completion.
			popAnim.Close().Subscribe(__ =>
			{
				if (result != null) result.OnCompleted();
			}).AddTo(this);
		}

		private void OnClickOk(Unit a)
		{
			popAnim.Close().Subscribe(__ =>
			{
				if (result != null)
				{
					result.OnNext(Unit.Default);
					result.OnCompleted();
				}
			}).AddTo(this);
		}
	}
}
