/*
 * Base for menu sub-screens. Init sets the menu title and background, and only after the
 * background is set does it decide whether to prepare first-visit guide pages before calling the
 * BaseScene Init. The guide data and the read-state save data are static, so they load once and
 * are shared by every sub-screen. A page belongs to a screen when its SceneName equals this
 * GameObject's name. Screens with isAnyTimeForFirstTransit off open their unread pages after init
 * ends and switch the menu's guide button on; the other screens switch it off. Closing the guide
 * popup marks the shown pages as read.
 */
namespace ValdeNor.Menu
{
    using ValdeNor.Common;
    using VELBEVEX;
    using VELBEVEX.AssetBundle;
    using VELBEVEX.Excel;
    using ValdeNor.SaveData;
    using ValdeNor.UI;
    using ValdeNor.User;
    using SceneManage.Scene;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// メニューの子シーンの抽象クラス
    /// </summary>
    public abstract class MenuChildScene : BaseScene
    {
        /// <summary> 使用シーン </summary>
        public override SceneManage.Scene.Scenes RequireScene
        {
            // Falls back to the menu scene when none is set, and stores that value so later reads
            // return it directly.
            get
            {
                if (requireScene == Scenes.None)
                    requireScene = Scenes.Menu;
                return requireScene;
            }
        }

        [Header("画像名を指定すればAssetBundleから背景画像を取得")]
        [SerializeField] protected string bgImageName = string.Empty;
        [SerializeField] protected Sprite backGround;
        [SerializeField] protected string title;
        [SerializeField] protected string description;
        /// <summary>
        /// When false, unread pages pop up once init ends. When true, the guide button is turned
        /// off, but only if the guide data has already loaded, because SetFirstTransitButton does
        /// nothing while it is null.
        /// </summary>
        [SerializeField] protected bool isAnyTimeForFirstTransit;

        protected Menu MenuController
        {
            // The controller is found lazily and cached. If the menu scene's controller is not a
            // Menu, the cast gives null and the lookup repeats on the next read.
            get
            {
                if (menuController == null)
                    menuController = SceneUtility.GetSceneController<BaseScene>(Scenes.Menu) as Menu;

                return menuController;
            }
        }

        private Menu menuController;

        /// <summary>
        /// Shared by all sub-screens and loaded at most once. It holds an Instantiate copy of the
        /// loaded asset.
        /// </summary>
        private static FirstTransitData firstTransitData = null;
        protected static FirstTransitSaveData firstTransitSaveData;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="initEndEvent"></param>
        public override void Init(Action initEndEvent = null)
        {
            MenuController.SetTitle(title, description);

            // Everything below runs inside the background callback, so base.Init and initEndEvent
            // both wait for the background to be set.
            MenuController.SetBackGroundImage(backGround, bgImageName, () =>
            {
                if (User.IsTutorialEnd)
                {
                    // Loaded on first need and then reused by every sub-screen.
                    firstTransitSaveData = firstTransitSaveData == null ? JsonSaveData<FirstTransitSaveData>.Load() : firstTransitSaveData;
                    if (!isAnyTimeForFirstTransit)
                    {
                        // Appended to the caller's callback, so the guide opens after the caller's
                        // own completion work. If initEndEvent was null, this becomes the only
                        // handler.
                        initEndEvent += () =>
                        {
                            ShowFirstTransit();
                            SetFirstTransitButton(true);
                        };
                    }
                    else
                    {
                        // On the very first screen the guide data is not loaded yet, so this call
                        // has no effect.
                        SetFirstTransitButton(false);
                    }

                    if (firstTransitData == null)
                    {
                        // Each emitted asset is copied. base.Init runs in the completion handler,
                        // after the copy is stored.
                        AssetLoader.LoadAsObservable<FirstTransitData>("Tutorial/FirstTransit", "FirstTransit", true)
                            .Subscribe(_data =>
                            {
                                firstTransitData = Instantiate(_data);
                            }, () =>
                            {
                                base.Init(initEndEvent);
                            }).AddTo(this.gameObject);
                    }
                    else
                    {
                        base.Init(initEndEvent);
                    }
                }
                else
                {
                    // Before the tutorial ends, no guide data is loaded and the guide button is
                    // left untouched.
                    base.Init(initEndEvent);
                }
            });
        }

        /// <summary>
        /// With isShowForced, every page of this screen is shown whether read or not. finished runs
        /// after the popup closes, or at once if there is nothing to show.
        /// </summary>
        protected void ShowFirstTransit(Action finished = null,bool isShowForced=false)
        {
            List<FirstTransitData.Param> itemList = GetUnreadList(isShowForced);
            if (itemList != null && itemList.Count > 0)
            {
                // Uses the field rather than the MenuController property, so the property must
                // already have been read once; Init does this.
                PopupAnimatorCustom popupAnimator = menuController.CreateFirstTransitPopupAnimator();
                FirstTransitController popup = (FirstTransitController)popupAnimator.Popup;
                popup.Init(itemList);
                popup
                    .Open()
                    .Subscribe(_ => { },
                    () =>
                    {
                        // Records every shown page as read at its current ID and version, releases
                        // the save data, then destroys the popup.
                        foreach (var item in itemList)
                        {
                            firstTransitSaveData.Update(item.SceneName, item.ID, item.Version);
                        }

                        firstTransitSaveData.Release();
                        Destroy(popupAnimator.gameObject);
                        if (finished != null)
                        {
                            finished();
                        }
                    })
                    .AddTo(this.gameObject);
            }
            else
            {
                if (finished != null)
                {
                    finished();
                }
            }
        }

        /// <summary>
        /// 閲覧したことのないものがあるか・どのシーンから呼ばれているかを調べる
        /// </summary>
        /// <returns></returns>
        private List<FirstTransitData.Param> GetUnreadList(bool isShowForced = false)
        {
            List<FirstTransitData.Param> list = new List<FirstTransitData.Param>();
            // Takes this screen's pages and sorts them by PageID ascending. The comparer
            // subtracts, so pages 2 and 5 compare as -3 and page 2 comes first.
            List<FirstTransitData.Param> sceneItemList = firstTransitData.param.Where(p => p.SceneName == this.gameObject.name).ToList();
            sceneItemList.Sort((l, r) => l.PageID - r.PageID);
            foreach (var item in sceneItemList)
            {
                // Forced mode adds every page. Otherwise only pages the save data does not report
                // as read are added.
                if (!firstTransitSaveData.IsAlreadyRead(item.SceneName, item.ID, item.Version) || isShowForced)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        protected void SetFirstTransitButton(bool isActive=true)
        {
            List<FirstTransitData.Param> itemList;
            if (firstTransitData != null)
            {
                itemList = firstTransitData.param.Where(p => p.SceneName == this.gameObject.name).ToList();
                // The button is active only when this screen has at least one page and isActive is
                // true. Pressing it reopens all pages in forced mode.
                MenuController.SetFirstTransit((itemList.Count>0 && isActive), () =>
                {
                    ShowFirstTransit(null, true);
                });
            }
        }
    }
}
