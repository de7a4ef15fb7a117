/*
 * Shows the first-time agreement popup. The terms and privacy buttons open their pages, and the
 * check box enables or disables the start button. Once the box is checked, the start button plays
 * the close animation and then sends one Unit and completes the result. No path completes the
 * result without agreeing.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	/// <summary>
	/// 規約同意ポップアップ (初回). The start button works only while the agreement is checked;
	/// it emits once and completes. There is no way to close without agreeing.
	/// </summary>
	public class TitleAgreementPopup : PopupBaseCustom<Unit>
	{
		[SerializeField] private Text titleText = null;
		[SerializeField] private Button termsOfServiceButton = null;
		[SerializeField] private Text termsOfServiceText = null;
		[SerializeField] private Button privacyButton = null;
		[SerializeField] private Text privacyText = null;
		/// <summary>同意のチェック</summary>
		[SerializeField] private Toggle agreeToggle = null;
		[SerializeField] private Text agreeText = null;
		/// <summary>必須の表記</summary>
		[SerializeField] private Text requiredText = null;
		[SerializeField] private Button startButton = null;
		[SerializeField] private Text startButtonText = null;

		/// <summary>利用規約のページ</summary>
		[SerializeField] private string termsOfServiceUrl = "https://www.publisher.example/ja/terms/";
		/// <summary>プライバシー保護の方針のページ</summary>
		[SerializeField] private string privacyUrl = "https://www.publisher.example/ja/privacy/";

		/// <summary>文言の設定 (同意していない状態から)</summary>
		public TitleAgreementPopup Initialize()
		{
			titleText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfService);
			termsOfServiceText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfService);
			privacyText.text = LocalizeTextManager.GetText(TextType.Title.PrivacyProtection);
			agreeText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfAgreement);
			requiredText.text = LocalizeTextManager.GetText(TextType.Title.ConsentRequired);
			startButtonText.text = LocalizeTextManager.GetText(TextType.Title.GameStart);
			// Both are reset together, so the popup always opens unchecked with start disabled,
			// whether or not the toggle listener that keeps them in step is already attached.
			agreeToggle.isOn = false;
			startButton.interactable = false;
			return this;
		}

		// ボタンイベント
		protected override void OnSetClickEvent()
		{
			termsOfServiceButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(termsOfServiceUrl)).AddTo(this);
			privacyButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(privacyUrl)).AddTo(this);
			agreeToggle.OnValueChangedAsObservable().Subscribe(isOn => startButton.interactable = isOn).AddTo(this);

			startButton
				.OnClickAsObservable()
				.Where(_ => agreeToggle.isOn)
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
