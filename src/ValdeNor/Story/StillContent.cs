/*
 * A UI element that shows one still image and exposes its button's clicks as an observable. The
 * image is loaded through StoryManager.Instance.LoadStill as either a thumbnail or a full picture.
 * It stays transparent until a sprite arrives, so a pending or failed load shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ValdeNor.Story
{
	/// <summary>
	/// 一枚絵
	/// </summary>
	public class StillContent : MonoBehaviour
	{
		#region UnityEditor上設定項目
		/// <summary>一枚絵ボタン</summary>
		[SerializeField]
		private Button stillButton;
		/// <summary>一枚絵を表示するImageコンポーネント</summary>
		[SerializeField]
		private Image stillImage;
		#endregion

		/// <summary>一枚絵の名前</summary>
		public string StillName { get; private set; }

		/// <summary>初期化処理</summary>
		private void Awake()
		{
			// Starts transparent so nothing shows before a sprite is set.
			stillImage.color = Color.clear;
		}

		/// <summary>
		/// 一枚絵ボタン押下の通知
		/// </summary>
		public System.IObservable<Unit> StillButtonOnClick()
		{
			return stillButton.OnClickAsObservable();
		}

		/// <summary>
		/// 一枚絵コンテンツをサムネイルで設定
		/// </summary>
		/// <param name="stillName">一枚絵の名前</param>
		public void SetThumbnail(string stillName)
		{
			StillName = stillName;
			// Cleared first so the previous image is hidden during the load. A null sprite returns
			// early and leaves it hidden.
			stillImage.color = Color.clear;
			StoryManager.Instance.LoadStill(stillName, true,
				sprite =>
				{
					if (sprite == null)
					{
						return;
					}

					stillImage.sprite = sprite;
					stillImage.color = Color.white;
				});
		}

		/// <summary>
		/// 一枚絵コンテンツをフル画像で設定
		/// </summary>
		/// <param name="stillName">Still name.</param>
		public void SetStill(string stillName)
		{
			StillName = stillName;
			stillImage.color = Color.clear;
			StoryManager.Instance.LoadStill(stillName, false,
				sprite =>
				{
					if (sprite == null)
					{
						return;
					}
					var rectTran = this.GetComponent<RectTransform>();

					// Fits the image to this element's height while keeping the sprite's aspect. A
					// 1000x500 sprite in a 250-high rect gives ratio 0.5 and a size of 500x250.
					var ratio = rectTran.rect.height / sprite.rect.height;
					stillImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * ratio, rectTran.rect.height);
					stillImage.sprite = sprite;
					stillImage.color = Color.white;
				});
		}
	}
}
