/*
 * Holds the shared menu layer around child scenes: background, title, user info, common action
 * buttons and parameter displays. On each child change, OnChangeChild checks the configured scene
 * lists against the loaded scenes and turns each element on or off. Update maps the Escape key to
 * PrevScene unless a back-disabling scene, the scene loader state, the raycast blocker, an open
 * side menu, a popup or the back-key lock prevents it. isHideSideMenu and isLockBackKey carry
 * state from the public calls into the next child change, which resets both.
 */
using Game.Require;
using VELBEVEX.AssetBundle;
using ValdeNor.Common;
using ValdeNor.Menu.Common;
using ValdeNor.UI;
using UniRx;
using UniRx.Triggers;
using SceneManage;
using SceneManage.Scene;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SceneUtility = SceneManage.Scene.SceneUtility;

namespace ValdeNor.Menu
{
    /// <summary>メニュー画面.</summary>
    public class Menu : BaseScene
    {
        #region field

        // 保持するパラメータ
        [SerializeField] private Scenes generateChildScene;
        // サイドメニューを保持する場合はツリーで上げる(ここから上の要素は保持しない)

        //例外処理を行う場合にここが最初に呼ばれる
        [SerializeField] private Scenes exceptionPrevScene = Scenes.None;

        /// <summary>
        /// Scenes in which the back button is hidden and Escape does nothing; each is checked with
        /// SceneUtility.Exists.
        /// </summary>
        [SerializeField]
        private Scenes[] disablePrevScenes = new Scenes[] {Scenes.Home, Scenes.DanceBattle, Scenes.DanceBattleResult, Scenes.TimingAdjustment};
        
        [SerializeField] private Scenes[] hasSideMenuScenes;
        
        [SerializeField] private Scenes[] showBaseUserInfo;
        
        [SerializeField] private Scenes[] showRankScenes;
        
        [SerializeField] private Scenes[] showActionValueScenes;
        
        [SerializeField] private Scenes[] showStarValueScenes;
        
        [SerializeField] private Scenes[] showDeviceStatusScenes;

        // 表示物
        [SerializeField] private Image backGroundImage;
        [SerializeField] private UserBaseInfo userBaseInfo;
        [SerializeField] private MenuTitle menuTitle;
        [SerializeField] private MenuCommonActions commonActionsControl;
        [SerializeField] private MenuCommonParams commonParamsControl;

        [SerializeField] private FirstTransitController firstTransitPopup;
        
        [SerializeField] private GameObject raycastBlockObj;

        private bool isHideSideMenu;
        private bool isLockBackKey = false;
        
        #endregion

        #region public

        /// <summary>最初に表示される子シーンを返す.</summary>
        public override Scenes GenerateChildScene
        {
            // Writes Home into the field on the first read when it is unset, so every later read
            // returns Home without checking again.
            get
            {
                // 上げていなかったら一番上（ホーム画面）にする
                if (generateChildScene == Scenes.None)
                {
                    generateChildScene = Scenes.Home;
                }

                return generateChildScene;
            }
        }


        /// <summary>例外処理を行う場合にここが最初に呼ばれる.</summary>
        public override Scenes ExceptionPrevScene
        {
            // The setter can put None back, and the next read turns it into Home again.
            get
            {
                // 上げていなかったら一番上（ホーム画面）にする
                if (exceptionPrevScene == Scenes.None)
                {
                    exceptionPrevScene = Scenes.Home;
                }

                return exceptionPrevScene;
            }
            set { exceptionPrevScene = value; }
        }

        /// <summary>戻るボタンを表示しないシーン.</summary>
        public override Scenes[] DisablePrevScenes
        {
            get { return disablePrevScenes; }
        }

        /// <summary>共通Actionのコントロール系を返す.</summary>
        public MenuCommonActions CommonActionControl
        {
            get { return commonActionsControl; }
        }

        /// <summary>共通パラメータのコントロール系を返す.</summary>
        public MenuCommonParams CommonParamsControl
        {
            get { return commonParamsControl; }
        }

        /// <summary>共通背景画像を切り替える.</summary>
        public void SetBackGroundImage(Sprite bgSprite = null, string bgImageName = "", System.Action callBack = null)
        {
            // sprite set
            backGroundImage.sprite = bgSprite;
            // With no name, the given sprite, which may be null, stays and the callback runs at
            // once. With a name, the loaded sprite replaces it and the callback runs only after
            // loading.
            if (!string.IsNullOrEmpty(bgImageName))
            {
                AssetLoader.LoadAsObservable<Sprite>(AssetPath.BgImage(bgImageName), true, null)
                    .Subscribe(sprite =>
                    {
                        backGroundImage.sprite = sprite;
                        var rectTransform = backGroundImage.rectTransform;
                        // Keeps the sprite's aspect ratio at the rect's current height; for
                        // example a 2048x1024 sprite in a rect 512 high gives a ratio of 0.5 and a
                        // width of 1024.
                        var ratio = rectTransform.rect.height / sprite.rect.height;
                        //負荷軽減のためにリサイズ処理を入れておく
                        rectTransform.sizeDelta = new Vector2(sprite.rect.width * ratio, rectTransform.sizeDelta.y);
                        callBack?.Invoke();
                    }, ex =>
                    {
                        // On error only a log is written and the callback is never called.
                        Debug.LogError("SetImage Error: " + ex.Message);
                    })
                    .AddTo(this);
            }
            else
            {
                callBack?.Invoke();
            }
        }

        /// <summary>共通Title表記を変更する.</summary>
        public void SetTitle(string title = null, string description = null)
        {
            menuTitle.SetTitle(title, description);
        }

        /// <summary>子シーンに切り替わる際の処理.</summary>
        public override void OnChangeChild()
        {
            // Each flag below is true if any listed scene exists; the loops do not stop early, so
            // the order of the list does not matter.
            var isDisablePrev = false;
            for (int i = 0; i < disablePrevScenes.Length; i++)
            {
                if (SceneUtility.Exists(disablePrevScenes[i]))
                {
                    isDisablePrev = true;
                }
            }

            var isShowSideMenu = false;
            for (int i = 0; i < hasSideMenuScenes.Length; i++)
            {
                if (SceneUtility.Exists(hasSideMenuScenes[i]))
                {
                    isShowSideMenu = true;
                }
            }

            var isShowUser = false;
            for (int i = 0; i < showBaseUserInfo.Length; i++)
            {
                if (SceneUtility.Exists(showBaseUserInfo[i]))
                {
                    isShowUser = true;
                }
            }

            var isShowRank = false;
            for (int i = 0; i < showRankScenes.Length; i++)
            {
                if (SceneUtility.Exists(showRankScenes[i]))
                {
                    isShowRank = true;
                }
            }

            var isShowAction = false;
            for (int i = 0; i < showActionValueScenes.Length; i++)
            {
                if (SceneUtility.Exists(showActionValueScenes[i]))
                {
                    isShowAction = true;
                }
            }

            var isShowStar = false;
            for (int i = 0; i < showStarValueScenes.Length; i++)
            {
                if (SceneUtility.Exists(showStarValueScenes[i]))
                {
                    isShowStar = true;
                }
            }

            var isShowDeviceStatus = false;
            for (int i = 0; i < showDeviceStatusScenes.Length; i++)
            {
                if (SceneUtility.Exists(showDeviceStatusScenes[i]))
                {
                    isShowDeviceStatus = true;
                }
            }

            // 有効状態の切り替え
            userBaseInfo.Active(isShowUser);
            CommonActionControl.ActivePrev(!isDisablePrev);
            CommonParamsControl.ActiveRankValue(isShowRank);
            CommonParamsControl.ActiveActionValue(isShowAction);
            CommonParamsControl.ActiveStarValue(isShowStar);
            CommonParamsControl.ActiveDeviceStatus(isShowDeviceStatus);
            // Passes the name of the scene at index 1 of the loaded scenes, so at least two scenes
            // must be loaded or GetSceneAt throws.
            CommonParamsControl.ActivePlusButtons(SceneManager.GetSceneAt(1).name);

            // Each child change clears the back-key lock, so a child that wants it must call
            // SetLockBackKey(true) after this runs.
            SetLockBackKey(false);
            
            // 呼ばれるタイミングが特殊のため、書き換えたら消しておく
            if (!isHideSideMenu)
            {
                // A HideSideMenuButton call keeps the button hidden through exactly one child
                // change; the flag is then cleared, and the next change decides from
                // hasSideMenuScenes again.
                CommonActionControl.ActiveSideMenu(isShowSideMenu);
            }
            else
            {
                isHideSideMenu = false;
            }
        }

        /// <summary>
        /// Reverses Hide; passing false leaves the title hidden.
        /// </summary>
        public void Show(bool isMenuTitle = true)
        {
            userBaseInfo.Active(true);
            commonActionsControl.Show();
            commonParamsControl.Show();
            if (isMenuTitle)
            {
                menuTitle.Show();
            }
        }

        public void Hide()
        {
            userBaseInfo.Active(false);
            menuTitle.Hide();
            commonActionsControl.Hide();
            commonParamsControl.Hide();
        }

        /// <summary>
        /// While the blocker is active, Update ignores Escape as well.
        /// </summary>
        public void ShowRaycastBlock()
        {
            raycastBlockObj.SetActive(true);
        }

        public void HideRaycastBlock()
        {
            raycastBlockObj.SetActive(false);
        }
        
        public PopupAnimatorCustom CreateFirstTransitPopupAnimator()
        {
            return PopupManager.Instance.CreateCustomDialog(firstTransitPopup);
        }

        /// <summary>
        /// Gives the title and the user info the same flag and the same click handler.
        /// </summary>
        public void SetFirstTransit(bool isActive, System.Action onClick)
        {
            menuTitle.SetFirstTransit(isActive, onClick);
            userBaseInfo.SetFirstTransit(isActive, onClick);
        }

        public void SetDefaultPrevAction()
        {
            CommonActionControl.SetPrevAction(PrevScene);
        }

        /// <summary>
        /// Hides the button now and sets the flag that makes the next OnChangeChild leave it
        /// hidden.
        /// </summary>
        public void HideSideMenuButton()
        {
            isHideSideMenu = true;
            CommonActionControl.ActiveSideMenu(false);
        }
        
        public void UpdateUserName()
        {
            userBaseInfo.SetUserName();
        }
        public void UpdateTitleImage()
        {
            userBaseInfo.LoadTitleImage();
        }
        
        public void SetLockBackKey(bool isLock)
        {
            isLockBackKey = isLock;
        }

        #endregion
        
        private void Awake()
        {
            // 初期処理
            SetDefaultPrevAction();
            // The scene held the side menu on this object, the raycast blocker hidden, and the lists of
            // the children that show the side menu, the user's info and the stamina; where it set
            // none, every child does.
            GetComponent<SideMenu>().Build(this);
            HideRaycastBlock();
            // All three fields end up pointing to the same array, which holds every Scenes value
            // including None, so a later change to one of them changes all three.
            if (hasSideMenuScenes.Length == 0) hasSideMenuScenes = showBaseUserInfo = showActionValueScenes = (Scenes[])System.Enum.GetValues(typeof(Scenes));
        }


        private void Update()
        {
            //プラットフォームで戻る
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                var isDisablePrev = false;
                for (int i = 0; i < disablePrevScenes.Length; i++)
                {
                    if (SceneUtility.Exists(disablePrevScenes[i]))
                    {
                        isDisablePrev = true;
                    }
                }
                
                // Escape is ignored while SceneLoader is missing, busy or not yet initialised, or
                // while the raycast blocker is active; GetKeyUp fires once on release, so one
                // press goes back at most one scene.
                if (!isDisablePrev && SceneLoader.Instance != null && !SceneLoader.Instance.IsBusy && SceneLoader.Instance.IsInitEnd && !raycastBlockObj.activeSelf)
                {
                    //サイドメニューが開いていたら何もしない
                    var sideMenu = GetComponent<SideMenu>();
                    if (sideMenu != null && sideMenu.IsOpen)
                    {
                        return;
                    }

                    //ポップアップが開いていたら何もしない
                    var popupAnimator = FindObjectOfType<PopupAnimator>();
                    if (popupAnimator != null)
                    {
                        return;
                    }
                    
                    //戻る禁止処理
                    if (isLockBackKey)
                    {
                        return;
                    }

                    PrevScene();
                }
            }
        }
    }
}
