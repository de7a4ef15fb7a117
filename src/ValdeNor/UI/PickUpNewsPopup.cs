using System;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
	/// <summary>
	/// 強制表示するピックアップのお知らせ。1件ずつバナーとタイトルを出し、バナーを押すとページを開く
	/// </summary>
	public class PickUpNewsPopup : BasePopupForWebView
	{
		[SerializeField] private Button closeButton = null;		// 閉じる（次のお知らせへ）ボタン
		[SerializeField] private Button bannerButton = null;		// バナー（ページを開く）
		[SerializeField] private Image bannerImage = null;		// バナー画像
		[SerializeField] private Text titleText = null;			// タイトル

		private VELBEVEX.Network.CommonNews.NewsData[] newsList;
		private Sprite[] bannerSprites;
		private int currentIndex = 0;

		/// <summary>
		/// Loads every news item's banner. The returned observable completes once all have loaded
		/// or failed, so the caller can open the popup with the first news item ready.
		/// </summary>
		public IObservable<Unit> Initialize(VELBEVEX.Network.CommonNews.NewsData[] newsList)
		{
			this.newsList = newsList ?? new VELBEVEX.Network.CommonNews.NewsData[0];
			bannerSprites = new Sprite[this.newsList.Length];
			var subject = new ReplaySubject<Unit>();
			int endCount = 0;
			Action onEnd = () =>
			{
				endCount++;
				if (endCount == this.newsList.Length)
				{
					ShowNews(0);
					subject.OnNext(Unit.Default);
					subject.OnCompleted();
				}
			};

			if (this.newsList.Length == 0)
			{
				subject.OnNext(Unit.Default);
				subject.OnCompleted();
			}
			for (int i = 0; i < this.newsList.Length; i++)
			{
				int index = i;
				string path = this.newsList[i].BannerPath;
				if (string.IsNullOrEmpty(path))
				{
					onEnd();
					continue;
				}
				VELBEVEX.TextureLoader.LoadSpriteOnCache(path, Path.GetFileName(path), null, sprite =>
				{
					bannerSprites[index] = sprite;
					onEnd();
				}, error => onEnd());
			}
			return subject.AsObservable();
		}

		protected override void InitializeUI()
		{
			// Close steps to the next news item, and closes the popup after the last one.
			closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				SetVisibility(false);
				if (currentIndex + 1 < newsList.Length)
				{
					ShowNews(currentIndex + 1);
					return;
				}
				ReleaseWebView();
				popAnim.Close().Subscribe(__ =>
				{
					bgp.OnNext(1);
					bgp.OnCompleted();
				}).AddTo(this);
			}).AddTo(this);

			bannerButton.OnClickAsObservable()
				.Where(_ => currentIndex < newsList.Length)
				.Subscribe(_ => LoadURL(newsList[currentIndex].NewsUrl))
				.AddTo(this);
		}

		private void ShowNews(int index)
		{
			currentIndex = index;
			if (index >= newsList.Length) { return; }
			titleText.text = newsList[index].NewsTitle;
			bannerImage.sprite = bannerSprites[index];
			bannerImage.gameObject.SetActive(bannerSprites[index] != null);
		}
	}
}
