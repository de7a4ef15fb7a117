/*
 * Shows the inquiry form in a web view and reacts to the three plain-text messages the page sends
 * back through OnCallBack; any other message is ignored. Closing releases the web view before the
 * close animation starts.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	/// <summary>
	/// お問い合わせのポップアップ。お問い合わせフォームのページをWebビューで開き、ページからの通知で送信結果を出す
	/// </summary>
	public class InquiryPopup : BasePopupForWebView
	{
		/// <summary>ページが送信を始めた時の通知</summary>
		private const string sendingMessage = "sending";
		/// <summary>ページが送信に成功した時の通知</summary>
		private const string succeededMessage = "succeeded";
		/// <summary>ページが送信に失敗した時の通知</summary>
		private const string failedMessage = "failed";

		[SerializeField] private Button closeButton = null;	// 閉じるボタン
		[SerializeField] private Text titleText = null;		// タイトル
		[SerializeField] private Text messageText = null;	// 本文
		/// <summary>お問い合わせフォームのページ</summary>
		[SerializeField] private string inquiryUrl = "https://www.publisher.example/ja/inquiry/";

		/// <summary>タイトルと本文を出し、お問い合わせフォームのページを開く</summary>
		public InquiryPopup Initialize()
		{
			titleText.text = LocalizeTextManager.GetText(TextType.Inquiry.Title);
			messageText.text = LocalizeTextManager.GetText(TextType.Inquiry.Message);
			LoadURL(inquiryUrl);
			return this;
		}

		protected override void InitializeUI()
		{
			// The close button and a successful send share the same ClosePopup path.
			closeButton.OnClickAsObservable().Subscribe(_ => ClosePopup()).AddTo(this);
		}

		/// <summary>
		/// The page reports sending, then success or failure. Success shows its dialog and closes
		/// the popup; failure shows its dialog and leaves the form open to try again.
		/// </summary>
		public override void OnCallBack(string mag)
		{
			if (mag == sendingMessage)
			{
				messageText.text = LocalizeTextManager.GetText(TextType.Inquiry.SendingMessage);
			}
			else if (mag == succeededMessage)
			{
				// ClosePopup is passed as the completion handler, so the popup closes once the
				// dialog's stream completes; emitted values are ignored.
				PopupManager.Instance.CreateDefaultDialog()
					.OpenYes(LocalizeTextManager.GetText(TextType.Inquiry.SucceededTitle), LocalizeTextManager.GetText(TextType.Inquiry.SucceededMessage), LocalizeTextManager.GetText(TextType.Common.OK), true)
					.Subscribe(_ => { }, ClosePopup)
					.AddTo(this);
			}
			else if (mag == failedMessage)
			{
				// The form's normal message replaces the sending text, so the user can send again.
				messageText.text = LocalizeTextManager.GetText(TextType.Inquiry.Message);
				PopupManager.Instance.CreateDefaultDialog()
					.OpenYes(LocalizeTextManager.GetText(TextType.Inquiry.FailedTitle), LocalizeTextManager.GetText(TextType.Inquiry.FailedMessage), LocalizeTextManager.GetText(TextType.Common.OK), true)
					.Subscribe()
					.AddTo(this);
			}
		}

		private void ClosePopup()
		{
			// Releasing clears the shared loading flag and destroys the view first; after the
			// animation, bgp gets 1 and completes.
			ReleaseWebView();
			popAnim.Close().Subscribe(__ =>
			{
				bgp.OnNext(1);
				bgp.OnCompleted();
			}).AddTo(this);
		}
	}
}
