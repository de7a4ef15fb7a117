/*
 * Shows a loading overlay while any of four watched conditions is true: a network connection flag,
 * asset loading, a web view flag, or the scene loader being busy or not yet initialised. A
 * download in progress or ForceHide overrides the overlay to hidden. SetLoadingImage separately
 * shows one of three randomly chosen tip displays when the target scene or an added scene is in
 * the configured list. Tip data for the two table-based kinds is loaded on first need and cached
 * as an instantiated copy. HideLoadingImage clears all three displays; it runs in Awake and again
 * before each new pick.
 */
using System;
using VELBEVEX.AssetBundle;
using VELBEVEX.Excel;
using VELBEVEX.Network;
using ValdeNor.Character;
using ValdeNor.Common;
using ValdeNor.Download;
using ValdeNor.UI;
using SceneManage;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using WebView.Extension;

namespace Game.Require
{
    /// <summary>
    /// ローディング
    /// </summary>
    public class LoadingProgress : DontDestroy<LoadingProgress>
    {
        /// <summary>
        /// Switched on and off together with loadingAnimCanvas by SetActiveLoadingProgress, so the
        /// two are always in the same state.
        /// </summary>
        [SerializeField]
        private Canvas tapRaycastCanvas = null;
        [SerializeField]
        private Canvas loadingAnimCanvas = null;
        [SerializeField]
        private LoadingImage loadingImage = null;
        [SerializeField]
        private FirstTransitContent firstTransit = null;

        /// <summary>
        /// Enabled only by SetLoadingImage when a scene matches, and disabled by HideLoadingImage.
        /// </summary>
        [SerializeField]
        private Canvas loadingImageCanvas = null;

        /// <summary>
        /// If this list is empty, SetLoadingImage never shows an image.
        /// </summary>
        [Header("シーンロード中にキャラプロフィールを表示するシーン")]
        [SerializeField]
        private SceneManage.Scene.Scenes[] loadingImageScenes = Array.Empty<SceneManage.Scene.Scenes>();

        /// <summary>
        /// Cached copy of the TutorialNavi table. It is null until the first successful load and is
        /// cleared in OnDestroy.
        /// </summary>
        private VELBEVEX.Excel.FirstTransitData naviData = null;

        /// <summary>
        /// Cached copy of the FirstTransit table, with the same lifecycle as naviData.
        /// </summary>
        private VELBEVEX.Excel.FirstTransitData firstTransitData = null;

        /// <summary>ローディング画像の種類</summary>
        private enum LoadingImageType
        {
            /// <summary>キャラのプロフィール</summary>
            Profile,

            /// <summary>チュートリアルナビ</summary>
            TutorialNavi,

            /// <summary>初回訪問が初めてのキャラの場合の豆知識</summary>
            FirstTransit,
        }

        /// <summary>強制的にHideにする時に使用</summary>
        public bool ForceHide { get; set; } = false;

        protected override void Awake()
        {
            base.Awake();
            // Hiding first ensures that no tip display is visible before a scene requests one.
            HideLoadingImage();
            // ObserveEveryValueChanged polls its value every frame and emits the first value and
            // then each change.
            var isConnection = this.ObserveEveryValueChanged(_ => NetworkManager.IsConnection);
            var isLoading = this.ObserveEveryValueChanged(_ => AssetLoader.IsLoading);
            var isSceneBusy = this.ObserveEveryValueChanged(_ => SceneLoader.Instance.IsBusy || !SceneLoader.Instance.IsInitEnd);
            // CombineLatest emits only after every source has produced a value, and then again on
            // each change; the result is true if any one source is true.
            isConnection
                .CombineLatest(
                    isLoading,
                    (l, r) => l || r
                )
                .CombineLatest(
                    BasePopupForWebView.IsConnectWebViewSight,
                    (l, r) => l || r
                )
                .CombineLatest(
                    isSceneBusy,
                    (l, r) => l || r
                )
                .Subscribe(
                    flag =>
                    {
                        // ForceHide is read only when a combined value arrives. Setting it alone
                        // does not hide the overlay until one of the watched values changes.
                        if ((DownloadManager.Instance != null && DownloadManager.Instance.IsDownloading) || ForceHide)
                        {
                            SetActiveLoadingProgress(false);
                        }
                        else
                        {
                            SetActiveLoadingProgress(flag);
                        }
                    }
                ).AddTo(gameObject);
        }

        /// <summary>
        /// ローディング画像Activeセット 
        /// </summary>
        public void SetActiveLoadingProgress(bool isActive)
        {
            tapRaycastCanvas.gameObject.SetActive(isActive);
            loadingAnimCanvas.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// ローディング画像セット
        /// </summary>
        /// <param name="readyScene">変更するシーン</param>
        public void SetLoadingImage(SceneManage.Scene.Scenes readyScene, SceneManage.Scene.Scenes[] addScenes)
        {
            //表示するシーンのチェック
            var canShowsFlag = false;
            for(var i=0; i < loadingImageScenes.Length; i++)
            {
                if (loadingImageScenes[i] == readyScene)
                {
                    canShowsFlag = true;
                    break;
                }
            }

            //追加シーンを含めて表示するシーンのチェック
            if(canShowsFlag == false && addScenes != null && addScenes.Length>0)
            {
                // The break ends only the inner scan. The outer loop keeps going, but the flag
                // cannot return to false.
                for (var i = 0; i < addScenes.Length; i++)
                {
                    for (var j = 0; j < loadingImageScenes.Length; j++)
                    {
                        if (loadingImageScenes[j] == addScenes[i])
                        {
                            canShowsFlag = true;
                            break;
                        }
                    }
                }
            }

            // When nothing matches, no display is touched, so an image that is already shown stays
            // visible.
            if (canShowsFlag)
            {
                // Resetting first means only one of the three displays is visible at a time.
                HideLoadingImage();
                loadingImageCanvas.enabled = true;
                // The integer Range excludes its maximum, so the result is 0, 1 or 2, matching the
                // enum values in declaration order.
                var type = (LoadingImageType) UnityEngine.Random.Range(0,3);
                switch (type)
                {
                    case LoadingImageType.Profile:
                        ShowProfile();
                        break;
                    case LoadingImageType.TutorialNavi:
                        // Until the load completes, the canvas is enabled but empty. If the load
                        // fails, the empty error handler leaves naviData null, and the next pick
                        // tries the load again.
                        if (naviData == null)
                        {
                            VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<VELBEVEX.Excel.FirstTransitData>("Tutorial/TutorialNavi", "TutorialNavi")
                                .Subscribe(_data =>
                                {
                                    // AddTo(this) ties the subscription to this component's
                                    // lifetime.
                                    naviData = Instantiate(_data);
                                    ShowNav();
                                }, ex =>
                                {
                                }, () =>
                                {
                                }).AddTo(this);
                        }
                        else
                        {
                            ShowNav();
                        }
                        break;
                    case LoadingImageType.FirstTransit:
                        // Uses the same load-once-and-cache pattern as the TutorialNavi case, with
                        // its own cache field.
                        if (firstTransitData == null)
                        {
                            VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<VELBEVEX.Excel.FirstTransitData>("Tutorial/FirstTransit", "FirstTransit")
                                .Subscribe(_data =>
                                {
                                    firstTransitData = Instantiate(_data);
                                    ShowFirstTransit();
                                }, ex =>
                                {
                                }, () =>
                                {
                                }).AddTo(this);
                        }
                        else
                        {
                            ShowFirstTransit();
                        }
                        break;
                }
                
                
                
            }
        }

        /// <summary>
        /// キャラプロフィールを表示
        /// </summary>
        private void ShowProfile()
        {
            var maxCharacterCount = CharacterManager.Instance.GetCharacterCount();
            // Range(1, count + 1) yields an index from 1 to count inclusive. For example, with 12
            // characters it yields 1 through 12.
            var imageNum = UnityEngine.Random.Range(1, maxCharacterCount + 1);
            loadingImage.LoadImage(imageNum);
            
        }
        
        /// <summary>
        /// ナビ情報を表示
        /// </summary>
        private void ShowNav()
        {
            // Starting at 5 skips the first five entries. For example, with 20 entries the index
            // runs from 5 to 19.
            var index = UnityEngine.Random.Range(5, naviData.param.Count);
            firstTransit.gameObject.SetActive(true);
            firstTransit.Set(naviData.param[index]);
            firstTransit.SetTitle();
        }
        
        /// <summary>
        /// 初回訪問時の豆知識
        /// </summary>
        private void ShowFirstTransit()
        {
            // Any entry in the table can be chosen.
            var index = UnityEngine.Random.Range(0, firstTransitData.param.Count);
            firstTransit.gameObject.SetActive(true);
            firstTransit.Set(firstTransitData.param[index]);
            firstTransit.SetTitle();
        }

        /// <summary>
        /// ローディング画像非表示
        /// </summary>
        public void HideLoadingImage()
        {
            loadingImage.HideImage();
            firstTransit.gameObject.SetActive(false);
            loadingImageCanvas.enabled = false;
        }

        protected override void OnDestroy()
        {
            // Dropping the cached copies lets them be collected once this object is destroyed.
            naviData = null;
            firstTransitData = null;
            base.OnDestroy();
        }
    }
}
