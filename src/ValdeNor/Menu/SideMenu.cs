/*
 * Slides a side panel in and out with DOTween. The menu button opens it, and the close button or a
 * Hide call from a menu item closes it. Separately, Start watches the loaded scene count and
 * records the name of the second scene whenever exactly two are loaded.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ValdeNor.Menu
{
    public partial class SideMenu : MonoBehaviour
    {
        [SerializeField]
        private Button sideMenuButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private RectTransform buttonBase;

        private const float duration = 0.25f;

        private bool isOpen = false;

        /// <summary>現在のシーン名</summary>
        public string CurrentSceneName { get; private set; }
        public bool IsOpen { get { return isOpen; } }

        /// <summary>
        /// 閉じる処理。メニュー項目から呼ばれたりする。
        /// </summary>
        public void Hide()
        {
            closeButton.gameObject.SetActive(false);
            // isOpen stays true until the tween ends, so the open button is refused while the
            // panel is still sliding out.
            content.DOAnchorPosX(10.0f, duration).OnComplete(() =>
            {
                isOpen = false;
                content.gameObject.SetActive(false);
            });
        }

        private void Start()
        {
            sideMenuButton.OnClickAsObservable().Subscribe(_ =>
            {
                // This guard blocks re-opening while the panel is open or still closing.
                if (!closeButton.gameObject.activeSelf && !isOpen)
                {
                    content.gameObject.SetActive(true);
                    closeButton.gameObject.SetActive(true);
                    isOpen = true;
                    // The panel slides left by the button base width; Hide returns it to x = 10.
                    content.DOAnchorPosX(-buttonBase.rect.width, duration);
                }
            }).AddTo(this);

            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                Hide();
            }).AddTo(this);

            // The scene count is checked every frame, and the handler fires each time it changes
            // to 2, reading the scene at index 1.
            this.ObserveEveryValueChanged(_ => SceneManager.sceneCount)
                .Where(x => x == 2)
                .Subscribe(_ =>
                {
                    CurrentSceneName = SceneManager.GetSceneAt(1).name;
                }).AddTo(this);
        }
    }
}
