using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
	using DG.Tweening;

	/// <summary>
	/// キャプションメッセージパネル
	/// </summary>
	public class CaptionPanel : MonoBehaviour
	{
		/// <summary>
		/// メッセージ（ルート）
		/// </summary>
		[SerializeField] public GameObject messageRoot;
		/// <summary>
		/// メッセージ
		/// </summary>
		[SerializeField] public Text messageText;

		/// <summary>
		/// 柱
		/// </summary>
		[SerializeField] public GameObject hashira;
		/// <summary>
		/// 全域ボタン（吹き出し）
		/// </summary>
		[SerializeField] public Button button;
		/// <summary>
		/// 2Dキャラクター(親）
		/// </summary>
		[SerializeField] public GameObject chara2dParent;
		/// <summary>
		/// 2Dキャラクター(テクスチャ）
		/// </summary>
		[SerializeField] public Image chara2dImage;
		[SerializeField] public GameObject chara2dSpacer;

		/// <summary>
		/// ボタン（親）
		/// </summary>
		[SerializeField] public GameObject buttonParent;
		/// <summary>
		/// ボタン（OK/次へ）
		/// </summary>
		[SerializeField] public Button okButton;
		/// <summary>
		/// ボタン（今はしない/スキップ）
		/// </summary>
		[SerializeField] public Button cancelButton;
		/// <summary>
		/// キャプション（OK/次へ）
		/// </summary>
		[SerializeField] public Text okText;
		/// <summary>
		/// キャプション（今はしない/スキップ）
		/// </summary>
		[SerializeField] public Text cancelText;
		/// <summary>
		/// 名前
		/// </summary>
		[SerializeField] public Text nameText;

		/// <summary>
		/// プロンプト（タップ進行表示）
		/// </summary>
		[SerializeField] public GameObject prompt;

		/// <summary>
		/// 自動再生中表示
		/// </summary>
		[SerializeField] public GameObject autoPlayingMark;

		/// <summary>
		/// 表示（メッセージ形式）
		/// </summary>
		public void ShowDefault()
		{
			// Setup runs only when the panel is inactive, so calling this while already shown
			// leaves the hashira and 2D character states as they are.
			if (!this.gameObject.activeSelf)
			{
				this.gameObject.SetActive(true);

				this.hashira.SetActive(false);

				this.messageRoot.SetActive(true);
				this.messageText.gameObject.SetActive(true);

				this.chara2dParent.SetActive(false);
				this.chara2dSpacer.SetActive(false);
			}
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			// Deactivating the whole panel makes the next ShowDefault run its setup again.
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// ボタンを表示する
		/// </summary>
		/// <param name="okLabel">OK/次へ</param>
		/// <param name="cancelLabel">今はしない/スキップ</param>
		public void ShowButtons(string okLabel, string cancelLabel)
		{
			// The row shows if either label is non-empty; with both empty it is hidden entirely.
			this.buttonParent.SetActive(!okLabel.IsNullOrEmpty() || !cancelLabel.IsNullOrEmpty());

			// Only the label objects are toggled here; the Button components are not touched.
			this.okText.gameObject.SetActive(!okLabel.IsNullOrEmpty());
			if (!okLabel.IsNullOrEmpty())
			{
				// With an empty label, the previous text stays but is hidden.
				this.okText.text = okLabel;
			}
			this.cancelText.gameObject.SetActive(!cancelLabel.IsNullOrEmpty());
			if (!cancelLabel.IsNullOrEmpty())
			{
				this.cancelText.text = cancelLabel;
			}
		}

		/// <summary>
		/// ボタンを非表示にする
		/// </summary>
		public void HideButtons()
		{
			this.buttonParent.SetActive(false);
		}

		/// <summary>
		/// プロンプト表示
		/// </summary>
		public void ShowPrompt()
		{
			// The prompt and auto-play mark are exclusive: showing one hides the other. Either may
			// be unassigned, hence the null checks.
			if (this.prompt != null) this.prompt.SetActive(true);
			if (this.autoPlayingMark != null) this.autoPlayingMark.SetActive(false);
		}
		/// <summary>
		/// プロンプト非表示
		/// </summary>
		public void HidePrompt()
		{
			// The auto-play mark is not shown again here.
			if (this.prompt != null) this.prompt.SetActive(false);
		}

		/// <summary>
		/// 自動再生中表示
		/// </summary>
		public void ShowAutoPlayingMark()
		{
			if (this.prompt != null) this.prompt.SetActive(false);
			if (this.autoPlayingMark != null) this.autoPlayingMark.SetActive(true);
		}
		/// <summary>
		/// 自動再生中表示を非表示にする
		/// </summary>
		public void HideAutoPlayingMark()
		{
			if (this.autoPlayingMark != null) this.autoPlayingMark.SetActive(false);
		}

	}
}
