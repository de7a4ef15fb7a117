/*
 * Standard confirmation dialog with a title, a message and up to two visible buttons. Initialize
 * must run first: it finds the PopupAnimator in the children, wires the buttons and hides the
 * canvas. Each Open variant fills the texts, replaces the result subject, shows the canvas and
 * plays the open animation. A click starts the close animation and at once sends one int and
 * completes.
 */
namespace ValdeNor.UI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using VELBEVEX.Network.Common;
	using UniRx;
	using UnityEngine.EventSystems;
	using Item;

	/// <summary>
	/// 確認、通知などを行うデフォルトのポップアップ
	/// </summary>
	public class PopupDialog : MonoBehaviour
	{
		[SerializeField] protected Text title;
		[SerializeField] protected Text message;
		[SerializeField] protected Button buttonYes;
		[SerializeField] protected Button buttonNo;
		[SerializeField] protected Text buttonYesText;
		[SerializeField] protected Text buttonNoText;
		[SerializeField] protected Text disableOkButtonText;
		[SerializeField] protected Text disableCancelButtonText;
		[SerializeField] protected Button closeButton;

		/// <summary>
		/// Kept inactive between uses. The Open variants turn it on, and Close turns it off after
		/// the close animation.
		/// </summary>
		[SerializeField] private GameObject canvas;

		/// <summary> ポップアップ表示のアニメーション </summary>
		private PopupAnimator popAnim;

		/// <summary>
		/// 処理結果通知用の通知シーケンス
		/// </summary>
		private Subject<int> result;

		/// <summary> 閉じたら削除するかどうか </summary>
		public bool DestroyOnClose { get; set; }

		/// <summary> タイトル欄の文字列を設定する</summary>
		public string Title
		{
			set { this.title.text = value; }
		}

		/// <summary> メッセージ欄の文字列を取得・設定する</summary>
		public string Message
		{
			get { return this.message.text; }
			set { this.message.text = value; }
		}

		public Text MessageObject => message;

		/// <summary> 表示状態が遷移中かどうか </summary>
		public bool IsPlaying { get { return popAnim.IsPlaying; } }

		/// <summary> popAnimの開くとき呼ばれるIObservable </summary>
		public IObservable<Unit> OnOpen { get { return popAnim.OnOpen; } }

		/// <summary> popAnimの閉じるとき呼ばれるIObservable </summary>
		public IObservable<Unit> OnClose { get { return popAnim.OnClose; } }

		/// <summary>
		/// Writes the same label to the normal and the disabled text, so both states read alike.
		/// </summary>
		public string OkButtonText { set { buttonYesText.text = disableOkButtonText.text = value; } }
		public string CancelButtonText { set { buttonNoText.text = disableCancelButtonText.text = value; } }

		[SerializeField] private RectTransform rootObjectRect;

		/// <summary>
		/// ボタンが押されたと判断されたときに、Observableに通知します。
		/// </summary>
		/// <param name="value">
		/// 1 = NO, 2 = YES, 3 = CANCEL</param>
		private void OnClickEvent(int value)
		{
			// 閉じても表示が残る対策
			Close();

			// The value is sent right after the close animation starts, not after it ends. Without
			// an Open call, result is null and a click only closes the dialog.
			if (result != null)
			{
				result.OnNext(value);
				result.OnCompleted();
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public PopupDialog Initialize()
		{
			// The animator is looked up here, so IsPlaying, OnOpen, OnClose and the Open variants
			// all need Initialize first.
			popAnim = transform.GetComponentInChildren<PopupAnimator>();
			buttonYes.OnClickAsObservable().Subscribe(OnClickYesButton).AddTo(this);
			buttonNo.OnClickAsObservable().Subscribe(OnClickNoButton).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(OnClickCancelButton).AddTo(this);
			// Starts hidden; PopupManager.CreateDefaultDialog calls Initialize right after
			// instantiating.
			popAnim.Hide();
			canvas.SetActive(false);
			return this;
		}

		/// <summary>
		/// メッセージをセットする
		/// </summary>
		/// <param name="titleText">タイトル</param>
		/// <param name="messageText">メッセージ</param>
		private void SetMessages(string titleText, string messageText)
		{
			title.text = titleText;
			message.text = messageText;

			// The height is the larger of the root height less 10 and the text's preferred height.
			// A root of 200 with a preferred 150 gives 190, and a preferred 300 gives 300. Short
			// text fills the box and long text grows it.
			message.rectTransform.sizeDelta = new Vector2(
				message.rectTransform.sizeDelta.x,
				rootObjectRect.rect.size.y - 10 > message.preferredHeight
					? rootObjectRect.rect.size.y - 10
					: message.preferredHeight
			);
		}

		/// <summary>
		/// ボタンをセットする
		/// </summary>
		/// <param name="yesLabel">ボタンの表示</param>
		private void SetButtons(string yesLabel, string noLabel, string cancelLabel)
		{
			// A null or empty label hides its button. The close button's value depends on which
			// buttons stay visible.
			buttonYes.gameObject.SetActive(!string.IsNullOrEmpty(yesLabel));
			this.buttonYesText.text = yesLabel;
			buttonNo.gameObject.SetActive(!string.IsNullOrEmpty(noLabel));
			this.buttonNoText.text = noLabel;
		}

		/// <summary> 表示を開始する（Yesのみ） </summary>
		/// <param name="title">タイトルに表示する文字列</param>
		/// <param name="message">メッセージに表示する文字列</param>
		/// <param name="labelYes">Yesの選択肢に表示する文字列</param>
		/// <param name="destroyOnClose">閉じた時にオブジェクトを削除するかどうか</param>
		/// <returns> 処理結果の通知（1 = 閉じる、2 = YES 、3 = CANCEL）</returns>
		public IObservable<int> Open(string title, string message, string labelYes = "はい", bool destroyOnClose = false)
		{
			return OpenYes(title, message, labelYes: labelYes, destroyOnClose: destroyOnClose);
		}

		/// <summary> 表示を開始する（Yesのみ） </summary>
		/// <param name="title">タイトルに表示する文字列</param>
		/// <param name="message">メッセージに表示する文字列</param>
		/// <param name="labelYes">Yesの選択肢に表示する文字列</param>
		/// <param name="destroyOnClose">閉じた時にオブジェクトを削除するかどうか</param>
		/// <returns> 処理結果の通知（1 = 閉じる、2 = YES 、3 = CANCEL）</returns>
		public IObservable<int> OpenYes(string title, string message, string labelYes = "はい", bool destroyOnClose = false)
		{
			DestroyOnClose = destroyOnClose;

			SetMessages(title, message);
			result = new Subject<int>();
			// The empty No label hides the No button, so the close button here sends 3.
			SetButtons(labelYes, string.Empty, string.Empty);
			canvas.SetActive(true);
			popAnim.Open();

			return result.AsObservable();
		}

		/// <summary>
		/// 表示を開始する（YesとNo）
		/// </summary>
		/// <param name="title">タイトルに表示する文字列</param>
		/// <param name="message">メッセージに表示する文字列</param>
		/// <param name="labelYes">Yesの選択肢に表示する文字列</param>
		/// <param name="labelNo">Noの選択肢に表示する文字列</param>
		/// <param name="destroyOnClose">閉じた時にオブジェクトを削除するかどうか</param>
		/// <returns> 処理結果の通知（1 = 閉じる、2 = YES 、3 = CANCEL）</returns>
		public IObservable<int> OpenYesNo(string title, string message, string labelYes = "はい", string labelNo = "いいえ",
			bool destroyOnClose = false, bool swapPos = false)
		{
			DestroyOnClose = destroyOnClose;

			SetMessages(title, message);
			result = new Subject<int>();
			SetButtons(labelYes, labelNo, string.Empty);
			canvas.SetActive(true);
			// Sibling order is never restored, so a swapped dialog stays swapped on later opens of
			// the same instance.
			if (swapPos)
			{
				buttonYes.transform.SetAsFirstSibling();
				buttonNo.transform.SetAsLastSibling();
			}

			popAnim.Open();

			return this.result.AsObservable();
		}

		/// <summary>
		///  表示を開始する（Yes と No と Cancel）
		/// </summary>
		/// <param name="title">タイトルに表示する文字列</param>
		/// <param name="message">メッセージに表示する文字列</param>
		/// <param name="labelYes">Yesの選択肢に表示する文字列</param>
		/// <param name="labelNo">Noの選択肢に表示する文字列</param>
		/// <param name="labelCancel">Cancelの選択肢に表示する文字列</param>
		public IObservable<int> OpenYesNoCancel(string title, string message, string labelYes = "はい",
			string labelNo = "いいえ", string labelCancel = "キャンセル", bool destroyOnClose = false)
		{
			DestroyOnClose = destroyOnClose;

			SetMessages(title, message);
			result = new Subject<int>();
			SetButtons(labelYes, labelNo, labelCancel);
			canvas.SetActive(true);
			popAnim.Open();

			return this.result.AsObservable();
		}

		/// <summary>
		/// 表示を非表示化する
		/// </summary>
		public void Close()
		{
			// Deactivation and destroy wait for the close animation to notify.
			popAnim.Close().Subscribe(_ =>
				{
					canvas.SetActive(false);
					if (DestroyOnClose)
						Destroy(gameObject);
				});
		}

		/// <summary> Canvas の sortingOrderを変更する </summary>
		public void SetCanvasSortingOrder(int order) { popAnim.SetCanvasSortingOrder(order); }

		/// <summary> Canvas の sortingOrderを取得する </summary>
		public int GetCanvasSortingOrder() { return popAnim.GetCanvasSortingOrder(); }

		/// <summary>
		/// Yes sends 1 and No sends 2.
		/// </summary>
		void OnClickYesButton(Unit _) => OnClickEvent(1);
		void OnClickNoButton(Unit _) => OnClickEvent(2);

		private void OnClickCancelButton(Unit _)
		{
			// With No visible, the close button counts as No and sends 2. With only Yes visible it
			// sends 3. With neither visible it sends nothing, and the dialog stays open.
			if (buttonNo.isActiveAndEnabled) OnClickEvent(2);
			else if (buttonYes.isActiveAndEnabled) OnClickEvent(3);
		}
	}
}
