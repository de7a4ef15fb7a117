/*
 * Base for popups that show a web page. LoadURL lazily creates one web view under the popup, fits
 * it over a frame and shows it, while page events drive a static loading flag shared by every such
 * popup. Start sets the flag, and load finish, errors and release clear it, so the last event from
 * any popup wins. OnDestroy releases the view, so the flag cannot stay set.
 */
using UniRx;
using UnityEngine;
using WebView.Extension;

namespace ValdeNor.UI
{
	/// <summary>
	/// Webページを表示するポップアップの基底。ページの読み込み中は IsConnectWebViewSight が true になる
	/// </summary>
	public abstract class BasePopupForWebView : PopupBase, IWebViewHandlerForUGUI
	{
		/// <summary>いずれかのポップアップのWebビューがページを読み込み中か</summary>
		private static readonly BoolReactiveProperty isConnectWebViewSight = new BoolReactiveProperty(false);

		/// <summary>Webビューの読み込み中かどうかの通知（ローディング表示に使う）</summary>
		public static IReadOnlyReactiveProperty<bool> IsConnectWebViewSight => isConnectWebViewSight;

		/// <summary>Webビューを表示する枠</summary>
		[SerializeField] protected RectTransform webViewFrame = null;

		/// <summary>表示中のWebビュー（最初のLoadURLで作る）</summary>
		protected WebViewObject webViewObject;

		/// <summary>ページを開く</summary>
		public void LoadURL(string url)
		{
			if (webViewObject == null)
			{
				// The web view object is parented to the popup, so it is destroyed along with it;
				// Init runs only on this first call.
				var webViewObj = new GameObject("WebViewObject");
				webViewObj.transform.SetParent(transform, false);
				webViewObject = webViewObj.AddComponent<WebViewObject>();
				webViewObject.Init(OnCallBack, OnError, OnHttpError, OnLoaded, OnStarted);
			}
			// Margins are recomputed on every load, so the view follows the frame's current
			// layout.
			SetViewSizeByParent();
			webViewObject.LoadURL(url);
			SetVisibility(true);
		}

		/// <summary>ページのスクリプトからの通知</summary>
		public virtual void OnCallBack(string mag)
		{
		}

		/// <summary>ページの読み込みが終わった</summary>
		public virtual void OnLoaded(string mag)
		{
			isConnectWebViewSight.Value = false;
		}

		/// <summary>ページを開けなかった</summary>
		public virtual void OnError(string mag)
		{
			Debug.LogWarning("WebView error: " + mag);
			isConnectWebViewSight.Value = false;
		}

		/// <summary>ページがHTTPのエラーを返した</summary>
		public virtual void OnHttpError(string mag)
		{
			Debug.LogWarning("WebView http error: " + mag);
			isConnectWebViewSight.Value = false;
		}

		/// <summary>ページの読み込みが始まった</summary>
		public virtual void OnStarted(string mag)
		{
			isConnectWebViewSight.Value = true;
		}

		public void SetVisibility(bool visible)
		{
			if (webViewObject != null) { webViewObject.SetVisibility(visible); }
		}

		/// <summary>
		/// Lays the web view over the frame: the margins are the distances from the screen edges to
		/// the frame's corners. Without a frame the view fills the screen.
		/// </summary>
		public void SetViewSizeByParent()
		{
			if (webViewObject == null) { return; }
			if (webViewFrame == null)
			{
				webViewObject.SetMargins(0, 0, 0, 0);
				return;
			}
			var corners = new Vector3[4];
			webViewFrame.GetWorldCorners(corners);
			// Corners run bottom-left, top-left, top-right, bottom-right and are used as screen
			// pixels. For example, on a 1080x1920 screen a frame from (40,100) to (1040,1800)
			// gives margins 40, 120, 40, 100.
			webViewObject.SetMargins(
				Mathf.RoundToInt(corners[0].x),
				Mathf.RoundToInt(Screen.height - corners[1].y),
				Mathf.RoundToInt(Screen.width - corners[2].x),
				Mathf.RoundToInt(corners[0].y));
		}

		/// <summary>Webビューを破棄する</summary>
		public void ReleaseWebView()
		{
			if (webViewObject != null)
			{
				Destroy(webViewObject.gameObject);
				webViewObject = null;
			}
			isConnectWebViewSight.Value = false;
		}

		protected virtual void OnDestroy()
		{
			ReleaseWebView();
		}
	}
}
