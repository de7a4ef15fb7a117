/*
 * Persistent scene-transition controller. Each public transition is refused while a load is in
 * progress; otherwise it records its kind and runs a coroutine that fades out, loads the target
 * scene (Single replaces everything, Additive layers a child), hands over transition data, may
 * unload current children and loads any extra scenes. FinishedLoadScene then initialises the new
 * controller and its children and waits until they report init end before fading back in. A
 * history list of earlier SceneData drives PrevScene. The loader also pauses and resumes sound
 * when the application loses or regains focus or is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CRI.Adx2;
using Game.Require;
using VELBEVEX.AssetBundle;
using ValdeNor;
using ValdeNor.Menu;
using SceneManage.Scene;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneManage
{
    public class SceneLoader : DontDestroy<SceneLoader>
    {
        private enum TransitType
        {
            Change,
            Add,
            ChangeChild,
            Prev
        }

        /// <summary>
        /// Mode of the load in progress; set by LoadSceneAsObservable and read by IterateLoadScene
        /// rather than passed as a parameter.
        /// </summary>
        private LoadSceneMode loadSceneMode = LoadSceneMode.Single;
        /// <summary>
        /// SceneData of the screen currently shown; IterateLoadScene pushes it onto
        /// prevChildSceneDataList when the next non-Prev transition completes.
        /// </summary>
        private Scene.SceneData changeSceneData;
        /// <summary>
        /// History stack for PrevScene, with the most recent screen as the last entry.
        /// </summary>
        private List<Scene.SceneData> prevChildSceneDataList = new List<Scene.SceneData>();
        /// <summary>
        /// Target of the load in progress; reset to None when the load observable is disposed.
        /// </summary>
        private Scene.Scenes readyScene = Scene.Scenes.None;
        /// <summary>
        /// Last parent scene loaded, either by a Single load or by an Additive load whose
        /// controller is not a child.
        /// </summary>
        private Scene.Scenes currentScene = Scene.Scenes.None;
        /// <summary>
        /// 現在のシーン
        /// </summary>
        public Scene.Scenes CurrentScene => currentScene;
        /// <summary>
        /// Guards every public transition; true from subscription until the load observable is
        /// disposed, and while Start waits for generation.
        /// </summary>
        private bool isBusy = false;
        /// <summary>
        /// Name of the child scene last opened from the side menu; PrevScene compares it with the
        /// second loaded scene.
        /// </summary>
        private string sideMenuLastAccessSceneName;
        /// <summary>
        /// When any handler is attached, PrevScene calls it instead of navigating.
        /// </summary>
        public event Action PrevSceneEvent;

        /// <summary>
        /// 親Sceneコントローラー取得
        /// </summary>
        public Scene.BaseScene MainController { get; private set; } = null;
        /// <summary>
        /// 作成されたSceneコントローラー
        /// </summary>
        public Scene.BaseScene LatestCreateSceneController => latestCreateSceneController;
        /// <summary>
        /// 最後のシーン
        /// </summary>
        public Scene.Scenes LatestScene => latestCreateSceneController != null ? latestCreateSceneController.CurrentScene : Scene.Scenes.None;
        /// <summary>
        /// Controller of the scene most recently finished loading; null when the lookup found none,
        /// which makes IsInitEnd true.
        /// </summary>
        private Scene.BaseScene latestCreateSceneController = null;
        /// <summary>
        /// シーン適応処理完了イベント
        /// </summary>
        public Action OnCompleted;
        /// <summary>
        /// 初期化処理が完了した際に動くAction
        /// </summary>
        public Action InitEndSceneEvent;
        /// <summary>
        /// 遷移時のPlayInfo
        /// </summary>
        public static PlayInfo CurrentBGMInfo { get; set; }
        /// <summary>
        /// 今のBGM場所
        /// </summary>
        public static string CurrentBGM { get; set; }
        /// <summary>
        /// 前のBGMが動いていたか否か
        /// </summary>
        public static bool IsPrevBGMInteractive { get; set; } = false;

        /// <summary>
        /// Read at the end of IterateLoadScene so that Prev transitions do not push the screen they
        /// leave onto history.
        /// </summary>
        private TransitType transitType;

        /// <summary>
        /// Subscription that waits for init end before fading in; ExceptionallyBackToTitle disposes
        /// it to cancel that fade.
        /// </summary>
        private IDisposable transitDisposer;

        #region 遷移API
        /// <summary>
        /// SceneにChang(Title=>Home,etc)
        /// </summary>
        /// <param name="sceneEnum"></param>
        /// <param name="sceneData"></param>
        /// <param name="addScenes"></param>
        public void ChangeScene(Scene.Scenes sceneEnum, Scene.SceneData sceneData, Scene.Scenes[] addScenes)
        {
            // Requests made during a load are dropped silently, not queued.
            if (isBusy)
                return;
            transitType = TransitType.Change;
            // The whole scene set is replaced, so the side-menu marker no longer refers to a
            // loaded scene.
            sideMenuLastAccessSceneName = string.Empty;

            // The observable emits once when the coroutine finishes, and FinishedLoadScene runs
            // before disposal clears isBusy.
            LoadSceneAsObservable(sceneEnum, LoadSceneMode.Single, true, sceneData, addScenes).Subscribe((Scene.Scenes scene) =>
            {
                FinishedLoadScene(scene);
            });
        }

        /// <summary>
        /// SceneにAdd(ツール追加)
        /// </summary>
        /// <param name="sceneEnum"></param>
        /// <param name="sceneData"></param>
        public void AddScene(Scene.Scenes sceneEnum, Scene.SceneData sceneData)
        {
            if (isBusy)
                return;
            transitType = TransitType.Add;

            // Additive without removing current children, so the new scene is layered over what is
            // shown.
            LoadSceneAsObservable(sceneEnum, LoadSceneMode.Additive, false, sceneData).Subscribe((Scene.Scenes scene) =>
            {
                FinishedLoadScene(scene);
            });
        }

        /// <summary>
        /// Sceneのフィールドを読み込んでAdd
        /// </summary>
        /// <param name="sceneName"></param>
        public void AddSceneField(string sceneName)
        {
            if (isBusy)
                return;
            // Field scenes bypass LoadSceneAsObservable: LoadSceneField sets isBusy itself, and no
            // fade or FinishedLoadScene runs.
            transitType = TransitType.Add;

            LoadSceneField(sceneName);
        }

        /// <summary>
        /// ChildにChange(PlayerInfo>GirlInfo,etc)
        /// </summary>
        /// <param name="sceneEnum"></param>
        /// <param name="sceneData"></param>
        /// <param name="isSideMenu"></param>
        public void ChangeChildScenes(Scene.Scenes sceneEnum, Scene.SceneData sceneData, bool isSideMenu = false)
        {
            if (isBusy)
                return;
            if (isSideMenu)
                sideMenuLastAccessSceneName = sceneEnum.ToString();
            transitType = TransitType.ChangeChild;

            // Additive with child removal: the current children are unloaded once the new scene
            // has loaded.
            LoadSceneAsObservable(sceneEnum, LoadSceneMode.Additive, true, sceneData).Subscribe((Scene.Scenes scene) =>
            {
                FinishedLoadScene(scene);
            });
        }

        /// <summary>
        /// Child=>Main(もしくはMainの任意の子iケーン)
        /// </summary>
        public void PrevScene(Scene.SceneData sceneData = null)
        {
            if (isBusy)
                return;
            // An attached handler fully replaces the default back navigation, and transitType is
            // left unchanged.
            if (PrevSceneEvent != null)
            {
                PrevSceneEvent();
                return;
            }

            transitType = TransitType.Prev;
            Scene.SceneData scene = null;
            // With empty history the target comes from the main controller's ExceptionPrevScene if
            // it is a parent, otherwise Scenes.None.
            if (prevChildSceneDataList.Count == 0)
            {
                //リストにない場合はMainScene
                Scene.Scenes prevScene = Scene.Scenes.None;
                if (MainController.IsParent())
                {
                    prevScene = MainController.ExceptionPrevScene;
                }
                scene = new Scene.SceneData(prevScene);
            }
            else if (SceneManager.sceneCount > 1 && sideMenuLastAccessSceneName == SceneManager.GetSceneAt(1).name)
            {
                // リムーブが動かないのでその場合はmainSceneをロードする
                Scene.Scenes prevScene = Scene.Scenes.None;
                if (MainController.IsParent())
                {
                    prevScene = MainController.ExceptionPrevScene;
                }
                scene = new Scene.SceneData(prevScene);
                // Cleared so that the next PrevScene pops from the history list again.
                sideMenuLastAccessSceneName = string.Empty;
            }
            else
            {
                // Otherwise the most recent history entry is used.
                scene = prevChildSceneDataList[prevChildSceneDataList.Count - 1];
            }
            // A newly built SceneData is not in the list, so only a popped entry is actually
            // removed.
            prevChildSceneDataList.Remove(scene);
            // An explicit sceneData overrides the target, but the history entry has already been
            // removed.
            if (sceneData != null)
            {
                scene = sceneData;
            }

            // The chosen data's PrevScene is the target, and the same data is handed to the new
            // controller.
            LoadSceneAsObservable(scene.PrevScene, LoadSceneMode.Additive, true, scene).Subscribe((Scene.Scenes loadedScene) =>
            {
                FinishedLoadScene(loadedScene);
            });
        }
        #endregion

        /// <summary>
        /// Transitions are refused until Generator reports that generation is done.
        /// </summary>
        protected IEnumerator Start()
        {
            isBusy = true;

            while (!Generator.IsGenerated)
            {
                yield return null;
            }

            isBusy = false;
        }

        protected override void OnDestroy()
        {
            for (int i = 0; i < prevChildSceneDataList.Count; i++)
            {
                prevChildSceneDataList[i] = null;
            }
            prevChildSceneDataList = null;
        }
        #region Util
        /// <summary>
        /// シーンが読み取り終わった時に動くメソッド
        /// </summary>
        /// <param name="scene"></param>
        private void FinishedLoadScene(Scene.Scenes scene)
        {
            // Only the primary loaded scene is handled here; extra scenes are initialised through
            // childSceneList.
            latestCreateSceneController = scene.GetSceneController<Scene.BaseScene>();

            if (latestCreateSceneController != null)
            {
                // Only a MenuChildScene receives InitEndSceneEvent, and the event is cleared so
                // that it applies to this one load.
                if (latestCreateSceneController is MenuChildScene)
                {
                    latestCreateSceneController.Init(InitEndSceneEvent);
                    InitEndSceneEvent = null;
                }
                else
                {
                    latestCreateSceneController.Init();
                }
                // Marking it prevents LoadedChildScenesInit from initialising it again when it is
                // also in childSceneList.
                latestCreateSceneController.IsInit = true;
            }
            else
            {
                // Without a controller, the loader hides the loading image and releases isBusy
                // itself, skipping the fade-in wait.
                Game.Require.DontDestroy<LoadingProgress>.Instance.HideLoadingImage();
                isBusy = false;
                return;
            }

            LoadedChildScenesInit();

            // Checked every frame; runs once after disposal has cleared isBusy and every
            // controller reports init end.
            transitDisposer = this
                .UpdateAsObservable()
                .Where(_ => !isBusy)
                .Where(_ => IsInitEnd)
                .Take(1)
                .Subscribe(_ =>
                {
                    // currentScene is the parent scene, which is notified that its child changed.
                    var currentSceneController = currentScene.GetSceneController<Scene.BaseScene>();

                    if (currentSceneController != null)
                    {
                        currentSceneController.OnChangeChild();
                    }
                    // For controllers with IsOptionalFadeExit the loader neither hides the loading
                    // image nor runs the fade exit.
                    if (latestCreateSceneController != null && !latestCreateSceneController.IsOptionalFadeExit)
                    {
                        Game.Require.DontDestroy<LoadingProgress>.Instance.HideLoadingImage();
                        StartCoroutine(DontDestroy<SceneTransitionFade>.Instance.Exit());
                    }
                })
                .AddTo(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Controllers of additively loaded child and extra scenes; IterateUnloadChildScenes
        /// unloads them together, and a Single load clears the list.
        /// </summary>
        private List<Scene.BaseScene> childSceneList = new List<Scene.BaseScene>();

        /// <summary>
        /// ビジーな状態か
        /// </summary>
        public bool IsBusy => isBusy;
        /// <summary>
        /// 初期化が終了しているかどうか
        /// </summary>
        public bool IsInitEnd
        {
            get
            {
                // True when no controller was created, or when the latest controller and every
                // child report init end; an empty child list counts as done.
                return latestCreateSceneController == null || (latestCreateSceneController.IsInitEnd && (childSceneList.Count == 0 || childSceneList.All(childScene => { return childScene.IsInitEnd; })));
            }
        }
        /// <summary>
        /// 想定外の場合にトップ画面に戻す時に利用する
        /// </summary>
        public void ExceptionallyBackToTitle()
        {
            // Waits for the current load to release isBusy, cancels a pending fade-in wait, then
            // starts a Single load of Title with no data.
            this
                .UpdateAsObservable()
                .Where(_ => !isBusy)
                .Take(1)
                .Subscribe(_ =>
                {
                    if (transitDisposer != null)
                    {
                        transitDisposer.Dispose();
                        transitDisposer = null;
                    }
                    LoadingProgress.Instance.HideLoadingImage();
                    ChangeScene(Scene.Scenes.Title, null, null);
                });
        }
        #endregion
        #region Load
        /// <summary>
        /// シーン読み出し(Observable)
        /// </summary>
        /// <param name="sceneEnum"></param>
        /// <param name="loadSceneMode"></param>
        /// <param name="isRemoveCurrentChild"></param>
        /// <param name="sceneData"></param>
        /// <param name="addScenes"></param>
        /// <returns></returns>
        private IObservable<Scene.Scenes> LoadSceneAsObservable(Scene.Scenes sceneEnum, LoadSceneMode loadSceneMode, bool isRemoveCurrentChild, Scene.SceneData sceneData = null, Scene.Scenes[] addScenes = null, bool fromAssetBundle = false)
        {
            // Stored in shared fields that the coroutine reads, which is why transitions are
            // refused while isBusy is set.
            readyScene = sceneEnum;
            this.loadSceneMode = loadSceneMode;

            // Nothing loads until the observable is subscribed, and subscribing sets isBusy.
            return Observable.Create<Scene.Scenes>(observer =>
            {
                isBusy = true;

                LoadScene(isRemoveCurrentChild, sceneData, addScenes, () =>
                {
                    observer.OnNext(readyScene);
                    observer.OnCompleted();
                });

                // Runs when the subscription is disposed, which UniRx does after completion: it
                // clears isBusy, fires and clears the one-shot OnCompleted callback, and resets
                // readyScene.
                return Disposable.Create(() =>
                {
                    isBusy = false;
                    if (OnCompleted != null)
                    {
                        OnCompleted();
                        OnCompleted = null;
                    }

                    readyScene = Scenes.None;
                });
            });
        }
        /// <summary>
        /// シーン読み出し
        /// </summary>
        /// <param name="isRemoveCurrentChild"></param>
        /// <param name="sceneData"></param>
        /// <param name="addScenes"></param>
        /// <param name="onCompleted"></param>
        private void LoadScene(bool isRemoveCurrentChild, Scene.SceneData sceneData, Scene.Scenes[] addScenes, Action onCompleted)
        {
            StartCoroutine(IterateLoadScene(isRemoveCurrentChild, sceneData, addScenes, onCompleted));
        }

        private void LoadSceneField(string sceneName)
        {
            isBusy = true;
            // The asset bundle name is built by formatting AssetPath.FieldFormat with the scene
            // name.
            var sceneAssetBundleName = string.Format(AssetPath.FieldFormat(), sceneName);

            AssetLoader.LoadSceneAsObservable(sceneAssetBundleName, LoadSceneMode.Additive)
                .Subscribe(_ =>
                {
                }, ex =>
                {
                    // On error only isBusy is released; OnCompleted is not invoked.
                    isBusy = false;
                }, () =>
                {
                    // Once the scene is in, the bundle is unloaded and the one-shot OnCompleted
                    // callback fires.
                    AssetLoader.UnloadScene(sceneAssetBundleName, false);

                    if (OnCompleted != null)
                    {
                        OnCompleted();
                        OnCompleted = null;
                    }

                    isBusy = false;
                }).AddTo(this.gameObject);
        }

        private IEnumerator IterateLoadScene(bool isRemoveCurrentChild, Scene.SceneData sceneData, Scene.Scenes[] addScenes, Action completedEvent)
        {
            // The fade-out finishes before the loading image is set and the scene starts loading.
            yield return DontDestroy<SceneTransitionFade>.Instance.Enter();

            DontDestroy<LoadingProgress>.Instance.SetLoadingImage(readyScene, addScenes);

            // Loads the scene named after the enum; in Single mode Unity unloads every other
            // scene.
            yield return SceneManager.LoadSceneAsync(readyScene.ToString(), loadSceneMode).AsObservable().ToYieldInstruction();

            Scene.BaseScene sceneController = readyScene.GetSceneController<Scene.BaseScene>();
            // Without a controller, data handover and history bookkeeping are skipped, but extra
            // scenes still load.
            if (sceneController != null)
            {
                // 引継ぎデータを伝える
                sceneController.SetSceneData(readyScene, sceneData);

                if (loadSceneMode == LoadSceneMode.Additive)
                {
                    // Children are unloaded only after the new scene is in, and the new child is
                    // added afterwards, so it is not unloaded with them.
                    if (isRemoveCurrentChild)
                    {
                        yield return IterateUnloadChildScenes();
                    }

                    if (sceneController.IsChild())
                    {
                        childSceneList.Add(sceneController);

                        // A child loaded without data gets SceneData naming it, which becomes the
                        // history entry on the next transition.
                        if (sceneData == null)
                        {
                            sceneData = new Scene.SceneData(readyScene, addScenes);
                        }
                    }
                    else
                    {
                        // A non-child loaded additively becomes the current parent scene, while
                        // MainController stays unchanged.
                        currentScene = readyScene;
                    }
                }
                else if (loadSceneMode == LoadSceneMode.Single)
                {
                    // Single mode unloaded every scene, so the child list is stale.
                    childSceneList.Clear();

                    // KeepPrevScene lets history survive a full scene change.
                    if (sceneData == null || !sceneData.KeepPrevScene)
                    {
                        prevChildSceneDataList.Clear();
                        sideMenuLastAccessSceneName = string.Empty;
                    }

                    // The old screen's data is dropped so that it is not pushed onto history.
                    changeSceneData = null;
                    currentScene = readyScene;
                    MainController = sceneController;

                    // Without data, addScenes becomes SceneData: [A, B, C] gives SceneData(A, [B,
                    // C]), and [A] gives SceneData(A).
                    if (sceneData == null && addScenes != null && addScenes.Length > 0)
                    {
                        if (addScenes.Length > 1)
                        {
                            var count = addScenes.Length - 1;
                            var subAddScenes = new Scene.Scenes[count];

                            System.Array.Copy(addScenes, 1, subAddScenes, 0, count);
                            sceneData = new Scene.SceneData(addScenes[0], subAddScenes);
                        }
                        else
                        {
                            sceneData = new Scene.SceneData(addScenes[0]);
                        }
                    }
                }

                // If the parent forbids returning to the data's PrevScene or to any of its
                // PrevAddScenes, the data, the current data and all history are discarded.
                if (MainController.IsParent())
                {
                    // 戻れないシーンなら更新する
                    if (sceneData != null && MainController.DisablePrevScenes.Contains(sceneData.PrevScene))
                    {
                        sceneData = null;
                        changeSceneData = null;
                        prevChildSceneDataList.Clear();
                        sideMenuLastAccessSceneName = string.Empty;
                    }
                    else if (sceneData != null && sceneData.PrevAddScenes != null && sceneData.PrevAddScenes.Count(prevAddScene => MainController.DisablePrevScenes.Contains(prevAddScene)) > 0)
                    {
                        sceneData = null;
                        changeSceneData = null;
                        prevChildSceneDataList.Clear();
                        sideMenuLastAccessSceneName = string.Empty;
                    }
                }
            }

            // Extra scenes always load additively after the main one, whatever the main load mode.
            if (addScenes != null)
            {
                yield return IterateLoadAddScenes(addScenes);
            }

            // The previous screen's data goes onto history unless this is a Prev transition, then
            // this load's data becomes the current one.
            if (changeSceneData != null)
            {
                // 遷移タイプが戻るの時は追加からはずす
                if (transitType != TransitType.Prev)
                    prevChildSceneDataList.Add(changeSceneData);
            }
            changeSceneData = sceneData;

            // Resumes the observable, which emits readyScene and completes.
            completedEvent();
        }

        private IEnumerator IterateLoadAddScenes(Scene.Scenes[] addScenes)
        {
            // All extra scenes load in parallel, and controllers are collected only after every
            // load has finished.
            yield return Observable.WhenAll(
                 addScenes.Select(addScene => SceneManager.LoadSceneAsync(addScene.ToString(), LoadSceneMode.Additive).AsObservable())
             ).ToYieldInstruction();


            if (addScenes.Length > 0)
            {
                for (int i = 0; i < addScenes.Length; i++)
                {
                    // A scene whose controller is not found is not tracked, so
                    // IterateUnloadChildScenes never unloads it.
                    Scene.BaseScene subSceneController = addScenes[i].GetSceneController<Scene.BaseScene>();
                    if (subSceneController != null)
                    {
                        // Adds to the singleton instance's list rather than through this.
                        DontDestroy<SceneLoader>.Instance.childSceneList.Add(subSceneController);
                    }
                }
            }
        }

        private IEnumerator IterateUnloadChildScenes()
        {
            if (childSceneList.Count > 0)
            {
                yield return Observable.WhenAll(childSceneList.Select(childScene =>
                {
                    // Unloads by the controller's GameObject name, which matches the scene name
                    // because GetSceneController requires it.
                    return SceneManager.UnloadSceneAsync(childScene.gameObject.name).AsObservable();
                })).ToYieldInstruction();

                childSceneList.Clear();
            }
        }

        private void LoadedChildScenesInit()
        {
            // Initialises only the children not yet initialised, so controllers kept across
            // transitions are not initialised twice.
            for (int i = 0; i < childSceneList.Count; i++)
            {
                // マルチ操作で不具合が発生したため
                if (childSceneList[i] != null && !childSceneList[i].IsInit)
                {
                    childSceneList[i].Init();
                    childSceneList[i].IsInit = true;
                }
            }
        }
        #endregion
        /// <summary>
        /// Set when this loader paused sound, so Resume only follows a pause made here.
        /// </summary>
        bool isApplicationPause;

        private void OnApplicationFocus(bool focus)
        {
            // Regaining focus while the on-screen keyboard is visible only undoes this loader's
            // own pause, and skips the DanceBattle check.
            if (focus && TouchScreenKeyboard.visible)
            {
                if (isApplicationPause)
                {
                    isApplicationPause = false;
                    SoundManager.Resume();
                }
                return;
            }
            // While a DanceBattle scene is loaded, these handlers leave sound pause and resume
            // alone.
            if (Scene.SceneUtility.Exists(Scene.Scenes.DanceBattle))
            {
                return;
            }

            if (!focus)
            {
                isApplicationPause = true;
                SoundManager.Pause();
            }
            else if (isApplicationPause)
            {
                isApplicationPause = false;
                SoundManager.Resume();
            }
        }

        /// <summary>
        /// アプリがアプリ画面かホーム画面かを確認する
        /// </summary>
        /// <param name="pause"></param>
        private void OnApplicationPause(bool pause)
        {
            // Same rules as OnApplicationFocus, driven by the pause flag instead of focus; either
            // handler's pause can be resumed here.
            if (!pause && TouchScreenKeyboard.visible)
            {
                if (isApplicationPause)
                {
                    isApplicationPause = false;
                    SoundManager.Resume();
                }
                return;
            }
            if (Scene.SceneUtility.Exists(Scene.Scenes.DanceBattle))
            {
                return;
            }

            if (pause)
            {
                isApplicationPause = pause;
                SoundManager.Pause();
            }
            else if (isApplicationPause)
            {
                isApplicationPause = false;
                SoundManager.Resume();
            }
        }
    }
}
