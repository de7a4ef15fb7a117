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
        private Sequence sequence;

        private void Awake()
        {
            HideImage();
        }

        public void HideImage()
        {
            loadingImage.gameObject.SetActive(false);
            loadingImage.color = Color.clear;
        }

        /// <summary>
        /// The image stays transparent until a sprite arrives. Load errors are ignored through the
        /// ignore callback and the empty error handler, so a failed ID leaves an invisible image.
        /// </summary>
        public void LoadImage(int ID)
        {
            this.loadingImage.gameObject.SetActive(true);
            this.loadingImage.color = Color.clear;

            AssetLoader.LoadAsObservable<Sprite>(AssetPath.CharaProfileImage(ID), true, (ex, retry, critical, ignore) =>
                    {
                        // Calling ignore for every error means no retry or critical handling
                        // happens for profile images.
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
                                loadingImage.preserveAspect = true;
                            }

                            //無ければnullが来ますのでご了承ください
                        }
                    }, ex =>
                    {
                        //ここでは特になにもしない
                    }).AddTo(this);
        }

        private void OnDestroy()
        {
            sequence = null;
        }
    }
}
