/*
 * Holds one profile image that loads its sprite by ID and slides in or out with a DOTween
 * sequence. LoadImage fetches the sprite asynchronously and ignores load failures, which leaves
 * the image transparent. FadeIn and FadeOut first kill any running sequence, then slide relative
 * to a base position taken from where the image sat before its first slide.
 */
using DG.Tweening;
using VELBEVEX.AssetBundle;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class LoadingImage : MonoBehaviour
    {
        [SerializeField] private Image loadingImage;
        private RectTransform rectTransform;
        /// <summary>
        /// Current slide tween; it is killed before a new one starts, so two of this class's tweens
        /// never drive the rect at once.
        /// </summary>
        private Sequence sequence;
        /// <summary>画像の表示位置 (スライドの基準)</summary>
        private Vector2 basePosition;

        /// <summary>
        /// Caches the rect on first use and records its anchoredPosition at that moment as
        /// basePosition, the point every slide returns to or starts from.
        /// </summary>
        private RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = loadingImage.rectTransform;
                    basePosition = rectTransform.anchoredPosition;
                }
                return rectTransform;
            }
        }

        private void Awake()
        {
            HideImage();
        }

        public void HideImage()
        {
            loadingImage.gameObject.SetActive(false);
            loadingImage.color = Color.clear;
        }

        public void LoadImage(int ID)
        {
            this.loadingImage.gameObject.SetActive(true);
            this.loadingImage.color = Color.clear;

            // The error callback picks ignore from the options it is given, so a failed load is
            // passed over and the image stays transparent.
            AssetLoader.LoadAsObservable<Sprite>(AssetPath.CharaProfileImage(ID), true, (ex, retry, critical, ignore) =>
                    {
                        ignore();
                    })
                    .Subscribe(data =>
                    {
                        Sprite sprite = data;

                        if (data != null)
                        {
                            sprite = (data as Sprite);

                            if (sprite != null)
                            {
                                //成功
                                loadingImage.sprite = sprite;
                                loadingImage.color = Color.white;
                                // preserveAspect keeps the sprite's proportions inside the image
                                // rect.
                                loadingImage.preserveAspect = true;
                            }

                            //無ければnullが来ますのでご了承ください
                        }
                    }, ex =>
                    {
                        //ここでは特になにもしない
                    }).AddTo(this);
        }

        /// <summary>
        /// Slides the image in to its place from fadeLength beside it (from the right after a left
        /// swipe, else from the left) while it fades in; it stays transparent while no sprite has
        /// arrived.
        /// </summary>
        public void FadeIn(bool isLeftSwipe, float fadeLength, float duration)
        {
            var rect = RectTransform;
            if (sequence != null)
            {
                // Killing a running FadeOut skips its OnComplete, so an image faded back in is not
                // hidden afterward.
                sequence.Kill();
            }

            loadingImage.gameObject.SetActive(true);
            rect.anchoredPosition = basePosition + new Vector2(isLeftSwipe ? fadeLength : -fadeLength, 0f);
            loadingImage.color = new Color(1f, 1f, 1f, 0f);
            sequence = DOTween.Sequence()
                .Append(rect.DOAnchorPos(basePosition, duration))
                .Join(loadingImage.DOFade(loadingImage.sprite != null ? 1f : 0f, duration));
        }

        /// <summary>
        /// Slides the image fadeLength away from its place (to the left on a left swipe, else to the
        /// right) while it fades out, then hides it.
        /// </summary>
        public void FadeOut(bool isLeftSwipe, float fadeLength, float duration)
        {
            var rect = RectTransform;
            if (sequence != null)
            {
                sequence.Kill();
            }

            rect.anchoredPosition = basePosition;
            // HideImage runs when the slide finishes, which deactivates the image until the next
            // FadeIn.
            sequence = DOTween.Sequence()
                .Append(rect.DOAnchorPos(basePosition + new Vector2(isLeftSwipe ? -fadeLength : fadeLength, 0f), duration))
                .Join(loadingImage.DOFade(0f, duration))
                .OnComplete(HideImage);
        }

        private void OnDestroy()
        {
            sequence = null;
        }
    }
}
