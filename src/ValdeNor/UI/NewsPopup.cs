/*
 * Shows a list of news cells built from server data or from a given array, or a single news page
 * without the list. Opening a page hides the list objects and shows the back button. Back hides
 * the web view and restores the list, or closes the popup in page-only mode. The web view is
 * reused between pages and released only on close.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.Network;

namespace ValdeNor.UI
{
	/// <summary>
	/// お知らせ一覧のポップアップ。セルを押すとそのお知らせのページをWebビューで開く
	/// </summary>
	public class NewsPopup : BasePopupForWebView
	{
		[SerializeField] private Button closeButton = null;		// 閉じるボタン
		[SerializeField] private Button backButton = null;		// ページから一覧へ戻るボタン
		[SerializeField] private NewsCell newsCell = null;		// お知らせセルのテンプレート
		[SerializeField] private Transform cellParent = null;	// お知らせセルの親
		[SerializeField] private GameObject[] listObjs = null;	// ページ表示中に隠す一覧の表示

		/// <summary>
		/// Cells currently shown; CreateCells destroys them before building a new set, so repeated
		/// Initialize calls do not stack lists.
		/// </summary>
		private List<NewsCell> cellList = new List<NewsCell>();
		/// <summary>一覧を持たずにページだけを開いたか（戻ると閉じる）</summary>
		private bool isPageOnly = false;

		/// <summary>
		/// お知らせ1件の表示用データ
		/// </summary>
		public class NewsData
		{
			/// <summary>公開日時</summary>
			public string ReleaseTime { get; private set; }
			/// <summary>タイトル</summary>
			public string NewsTitle { get; private set; }
			/// <summary>ページのURL</summary>
			public string NewsUrl { get; private set; }
			/// <summary>バナー画像のパス</summary>
			public string BannerPath { get; private set; }
			/// <summary>タグの種類（1は通常、2以上はアイコンを出す）</summary>
			public int TagType { get; private set; }
			/// <summary>一括表示のアイコンを出すか</summary>
			public bool IsBatchIcon { get; private set; }

			public NewsData(VELBEVEX.Network.CommonNews.NewsData data)
			{
				ReleaseTime = data.ReleaseDate;
				NewsTitle = data.NewsTitle;
				NewsUrl = data.NewsUrl;
				BannerPath = data.BannerPath;
				TagType = data.TagType;
				IsBatchIcon = data.IsBatchIcon;
			}
		}

		/// <summary>
		/// Fills the list. With isRequest the list is fetched from the server (HomeNewsList) and
		/// newsList is not used; otherwise newsList is shown as given.
		/// </summary>
		public NewsPopup Initialize(VELBEVEX.Network.CommonNews.NewsData[] newsList, bool isRequest)
		{
			if (isRequest)
			{
				// Cells are built only when the response arrives; AddTo ties the subscription to
				// this popup, so a reply that arrives after the popup is destroyed is not
				// delivered.
				new HomeNewsList().OnRequestAsObservable().Subscribe(nwData =>
				{
					CreateCells(nwData.ResponseData.NewsList);
				}).AddTo(this);
			}
			else
			{
				CreateCells(newsList);
			}
			return this;
		}

		/// <summary>一覧を出さずに、指定のお知らせページだけを開く</summary>
		public NewsPopup Initialize(string newsUrl)
		{
			// Set first so that back closes the popup instead of returning to a list that was
			// never built.
			isPageOnly = true;
			SetActiveObjs(false);
			SetWebView(newsUrl);
			return this;
		}

		/// <summary>閉じるボタンを隠す（閉じるのは呼び出し側に任せる）</summary>
		public NewsPopup HideCloseButton()
		{
			closeButton.gameObject.SetActive(false);
			return this;
		}

		/// <summary>お知らせのページをWebビューで開く</summary>
		public void SetWebView(string url)
		{
			LoadURL(url);
		}

		/// <summary>一覧の表示を切り替える（ページ表示中は一覧を隠して戻るボタンを出す）</summary>
		public void SetActiveObjs(bool isActive)
		{
			if (listObjs != null)
			{
				foreach (var obj in listObjs)
				{
					obj.SetActive(isActive);
				}
			}
			// The back button is always the inverse of the list's visibility.
			backButton.gameObject.SetActive(!isActive);
		}

		protected override void InitializeUI()
		{
			closeButton.OnClickAsObservable().Subscribe(_ => ClosePopup()).AddTo(this);
			backButton.OnClickAsObservable().Subscribe(_ =>
			{
				if (isPageOnly)
				{
					ClosePopup();
					return;
				}
				// The web view is hidden, not destroyed, and is reused by the next LoadURL.
				SetVisibility(false);
				SetActiveObjs(true);
			}).AddTo(this);
		}

		private void CreateCells(VELBEVEX.Network.CommonNews.NewsData[] newsList)
		{
			foreach (var cell in cellList)
			{
				Destroy(cell.gameObject);
			}
			cellList.Clear();
			// A null list leaves the popup with no cells once the old ones are cleared.
			if (newsList == null) { return; }

			// The template is hidden so only clones appear; each clone is activated explicitly
			// because it copies the hidden state.
			newsCell.gameObject.SetActive(false);
			foreach (var news in newsList)
			{
				NewsCell cell = Instantiate(newsCell, cellParent);
				cell.gameObject.SetActive(true);
				cell.Initialize(this, new NewsData(news));
				cellList.Add(cell);
			}
		}

		private void ClosePopup()
		{
			ReleaseWebView();
			popAnim.Close().Subscribe(__ =>
			{
				bgp.OnNext(1);
				bgp.OnCompleted();
			}).AddTo(this);
		}
	}
}
