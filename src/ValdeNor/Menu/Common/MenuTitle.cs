/*
 * Fills a menu header with a title and description and manages one optional transition button.
 * Awake subscribes the button once, and SetFirstTransit later shows or hides it and swaps in the
 * callback. A press with no callback set does nothing.
 */
namespace ValdeNor.Menu.Common
{
	using System;
	using UnityEngine.UI;
	using UnityEngine;
	using UniRx;

    public class MenuTitle : MonoBehaviour
    {
		[SerializeField]
		private GameObject titleObject = null;
		[SerializeField]
		private Text title = null;
		[SerializeField]
		private Text description = null;
		[SerializeField]
		private Button firstTransitButton = null;

		private System.Action onClickFirstTransit = null;

		void Awake()
		{
			this.firstTransitButton.OnClickAsObservable().Subscribe(OnClickFirstTransit).AddTo(this);
		}

		/// <summary>
		/// タイトル更新
		/// </summary>
		public void SetTitle(string title, string description)
		{
			// 文字列がカラならゲームオブジェクトを非表示にする
			var titleActive = !string.IsNullOrEmpty(title);
			var descActive = !string.IsNullOrEmpty(description);
			// The shared container stays visible if either text is present and is hidden only when
			// both are null or empty.
			titleObject.SetActive(titleActive || descActive);
			this.title.gameObject.SetActive(titleActive);
			this.description.gameObject.SetActive(descActive);
			
			this.title.text = title;
			this.description.text = description;

		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// 画面移動ボタン表示有無
		/// </summary>
		/// <param name="isActive">表示有無</param>
		public void SetFirstTransit(bool isActive, System.Action onClick)
		{
			this.firstTransitButton.gameObject.SetActive(isActive);
			// Each call replaces the previous callback rather than adding to it; passing null
			// makes the button inert even when shown.
			this.onClickFirstTransit = onClick;
		}

		void OnDestroy()
		{
			// Clearing the callback on destroy releases whatever its closure references.
			this.onClickFirstTransit = null;
		}

		private void OnClickFirstTransit(Unit _)
		{
			this.onClickFirstTransit?.Invoke();
		}
    }
}
