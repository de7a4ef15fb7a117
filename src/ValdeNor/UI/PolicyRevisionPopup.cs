/*
 * Fills the revised-policy popup from the login response, opens the policy page when its button is
 * tapped, and on agreement plays the close animation and only then sends one Unit and completes
 * the popup's result. Initialize has to run before the page button is used, because that button
 * reads the URL that Initialize stores.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;

namespace ValdeNor.UI
{
	/// <summary>
	/// 改定版規約ポップアップ. Shows the revised policy's title, opens its page on request, and
	/// completes once the player agrees.
	/// </summary>
	public class PolicyRevisionPopup : PopupBaseCustom<Unit>
	{
		[SerializeField] private Text titleText = null;
		[SerializeField] private Button policyPageButton = null;
		[SerializeField] private Text policyPageText = null;
		[SerializeField] private Text agreeText = null;
		[SerializeField] private Button agreeButton = null;
		[SerializeField] private Text agreeButtonText = null;

		/// <summary>改定版規約のページ</summary>
		private string policyUrl = string.Empty;

		/// <summary>改定版規約の設定</summary>
		public PolicyRevisionPopup Initialize(UserLogin.ResponseBody.BasicData.PolicyInformationData policyData)
		{
			titleText.text = policyData.PolicyRevision.Title;
			// A null or empty URL is kept as is; the page button then does nothing, because its
			// click filter drops those clicks.
			policyUrl = policyData.PolicyRevision.Url;
			policyPageText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfService);
			agreeText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfAgreement);
			agreeButtonText.text = LocalizeTextManager.GetText(TextType.Common.OK);
			return this;
		}

		// ボタンイベント
		protected override void OnSetClickEvent()
		{
			policyPageButton
				.OnClickAsObservable()
				.Where(_ => !string.IsNullOrEmpty(policyUrl))
				.Subscribe(_ => Application.OpenURL(policyUrl))
				.AddTo(this);

			// First makes only the first tap count, so the close animation and the result are
			// triggered once.
			agreeButton
				.OnClickAsObservable()
				.First()
				.Subscribe(__ =>
				{
					popAnim
						.Close()
						.Subscribe(_ =>
						{
							if (result != null)
							{
								result.OnNext(Unit.Default);
								result.OnCompleted();
							}
						})
						.AddTo(this);
				})
				.AddTo(this);
		}
	}
}
