/*
 * Shows the list of terms pages. Each of the four page buttons opens its page in the browser. The
 * close button plays the close animation and then completes the result without sending any value.
 * Initialize only sets the title and the four labels and does not touch the close button. The page
 * URLs are serialized, so values set on the prefab replace the defaults.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	/// <summary>
	/// 各種規約ポップアップ. Each button opens its page in the browser; Close completes without a
	/// value.
	/// </summary>
	public class VariousTermsPopup : PopupBaseCustom<Unit>
	{
		[SerializeField] private Text titleText = null;
		[SerializeField] private Button termsOfServiceButton = null;
		[SerializeField] private Text termsOfServiceText = null;
		[SerializeField] private Button contentUsageButton = null;
		[SerializeField] private Text contentUsageText = null;
		[SerializeField] private Button ingameCurrencyButton = null;
		[SerializeField] private Text ingameCurrencyText = null;
		[SerializeField] private Button privacyButton = null;
		[SerializeField] private Text privacyText = null;
		[SerializeField] private Button closeButton = null;

		/// <summary>利用規約のページ</summary>
		[SerializeField] private string termsOfServiceUrl = "https://www.publisher.example/ja/terms/";
		/// <summary>コンテンツ使用許諾のページ</summary>
		[SerializeField] private string contentUsageUrl = "https://www.publisher.example/ja/license/";
		/// <summary>ゲーム内通貨についてのページ</summary>
		[SerializeField] private string ingameCurrencyUrl = "https://www.publisher.example/ja/currency/";
		/// <summary>プライバシー保護の方針のページ</summary>
		[SerializeField] private string privacyUrl = "https://www.publisher.example/ja/privacy/";

		/// <summary>文言の設定</summary>
		public VariousTermsPopup Initialize()
		{
			titleText.text = LocalizeTextManager.GetText(TextType.Title.VariousTerms);
			termsOfServiceText.text = LocalizeTextManager.GetText(TextType.Title.TermsOfService);
			contentUsageText.text = LocalizeTextManager.GetText(TextType.Title.ContentUsageAgreement);
			ingameCurrencyText.text = LocalizeTextManager.GetText(TextType.Title.IngameCurrency);
			privacyText.text = LocalizeTextManager.GetText(TextType.Title.PrivacyProtection);
			return this;
		}

		// ボタンイベント
		protected override void OnSetClickEvent()
		{
			termsOfServiceButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(termsOfServiceUrl)).AddTo(this);
			contentUsageButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(contentUsageUrl)).AddTo(this);
			ingameCurrencyButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(ingameCurrencyUrl)).AddTo(this);
			privacyButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(privacyUrl)).AddTo(this);

			// Every click runs Close, as there is no First here. Subscribers to the result get
			// only OnCompleted, never a value, so they have to react to completion rather than to
			// OnNext.
			closeButton
				.OnClickAsObservable()
				.Subscribe(__ =>
				{
					popAnim
						.Close()
						.Subscribe(_ =>
						{
							// The result is completed only if the base class has created it;
							// otherwise closing sends nothing.
							if (result != null)
							{
								result.OnCompleted();
							}
						})
						.AddTo(this);
				})
				.AddTo(this);
		}
	}
}
