/*
 * Shows one news entry. Both Initialize overloads fill the date, title, URL, batch icon and tag
 * icon, and start an asynchronous banner load that reveals the banner only when a sprite arrives.
 * The popup overload stores the popup, so a click can open the URL in its web view. The other
 * overload disables the button and leaves popup unset.
 */
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class NewsCell : MonoBehaviour
    {
        [SerializeField] private Text updateTimeText = null; // お知らせ更新日時テキスト
        [SerializeField] private Image bannerImage = null; // お知らせ背景画像
        [SerializeField] private Image tagIcon = null; // お知らせタグアイコン
        [SerializeField] private Text newsTitle = null; // お知らせタイトルテキスト
        [SerializeField] private Button newsButton = null; // ボタン
        [SerializeField] private GameObject batchIcon = null; // 一括にて表示するアイコン
        [SerializeField] private Sprite[] tagIconSprites = new Sprite[2];

        private NewsPopup popup;
        private string newsUrl;// お知らせURL

        /// <summary> newsUrl property. </summary>
        public string NewsUrl { get { return this.newsUrl; } }

        /// <summary>
        /// お知らせセルの初期化
        /// </summary>
        /// <param name="data">Data.</param>
        public void Initialize(NewsPopup popup, NewsPopup.NewsData data)
        {
            // Kept for OnClickButton, which opens newsUrl through it.
            this.popup = popup;
            this.updateTimeText.text = data.ReleaseTime;
            this.newsTitle.text = data.NewsTitle;
            this.newsUrl = data.NewsUrl;

            // Both overloads set this from the data each time, so a reused cell does not keep an
            // old icon state.
            this.batchIcon.SetActive(data.IsBatchIcon);

            // type 値2(重要)の場合、お知らせタグアイコンスプライトをセットする。
            if (data.TagType != 1)
            {
                this.tagIcon.gameObject.SetActive(true);
                // Every TagType other than 1 shows the icon, with the sprite taken at TagType
                // minus 2; for example, TagType 3 picks tagIconSprites[1].
                this.tagIcon.sprite = this.tagIconSprites[data.TagType - 2];
            }
            else
            {
                this.tagIcon.gameObject.SetActive(false);
            }

            // バナーはロード完了まで非表示
            this.bannerImage.gameObject.SetActive(false);

            // ロード出来るまで待つ
            if (!string.IsNullOrEmpty(data.BannerPath))
            {
                // Only the last path segment is passed alongside the full path; for example,
                // a/b/banner.png gives banner.png.
                string fileName = Path.GetFileName(data.BannerPath);
                VELBEVEX.TextureLoader.LoadSpriteOnCache(data.BannerPath, fileName, null, (bannerSprite) =>
                {
                    // A null sprite leaves the banner hidden, since it was deactivated above.
                    if (bannerSprite != null)
                    {
                        bannerImage.color = Color.white;
                        bannerImage.sprite = bannerSprite;
                        bannerImage.gameObject.SetActive(true);
                    }
                }, null);
            }
            else
            {
                // With no banner path the sprite is cleared, but the object stays inactive, so no
                // banner is shown.
                this.bannerImage.color = Color.white;
                this.bannerImage.sprite = null;
            }
        }

        /// <summary>
        /// お知らせセルの初期化
        /// </summary>
        /// <param name="data">Data.</param>
        public void Initialize(VELBEVEX.Network.CommonNews.NewsData data)
        {
            // Same steps as the popup overload, except that popup stays unset, the date comes from
            // ReleaseDate and the button is made non-interactable.
            this.newsButton.interactable = false;
            this.updateTimeText.text = data.ReleaseDate;
            this.newsTitle.text = data.NewsTitle;
            this.newsUrl = data.NewsUrl;

            this.batchIcon.SetActive(data.IsBatchIcon);

            // type 値2(重要)の場合、お知らせタグアイコンスプライトをセットする。
            if (data.TagType != 1)
            {
                this.tagIcon.gameObject.SetActive(true);
                this.tagIcon.sprite = this.tagIconSprites[data.TagType - 2];
            }
            else
            {
                this.tagIcon.gameObject.SetActive(false);
            }

            // バナーはロード完了まで非表示
            this.bannerImage.gameObject.SetActive(false);

            // ロード出来るまで待つ
            if (!string.IsNullOrEmpty(data.BannerPath))
            {
                string fileName = Path.GetFileName(data.BannerPath);
                VELBEVEX.TextureLoader.LoadSpriteOnCache(data.BannerPath, fileName, null, (bannerSprite) =>
                {
                    if (bannerSprite != null)
                    {
                        bannerImage.color = Color.white;
                        bannerImage.sprite = bannerSprite;
                        bannerImage.gameObject.SetActive(true);
                    }
                }, null);
            }
            else
            {
                this.bannerImage.color = Color.white;
                this.bannerImage.sprite = null;
            }
        }

        /// <summary>
        /// Hands newsUrl to the popup's web view, then deactivates the popup's other objects; popup
        /// must have come from the first Initialize.
        /// </summary>
        private void OnClickButton()
        {
            popup.SetWebView(this.newsUrl);
            popup.SetActiveObjs(false);
        }
    }
}
