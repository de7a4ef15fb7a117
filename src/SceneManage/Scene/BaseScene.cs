/*
 * Abstract MonoBehaviour base for scenes: navigation calls (change, add, back, child change) go
 * straight to SceneLoader.Instance, while SetSceneData records which scene this is and the data it
 * received. Init runs an optional callback and marks initialisation finished. When isOnBGM is set
 * in the inspector, Init then starts the configured BGM. BGM state lives in static members of
 * SceneLoader (CurrentBGM, CurrentBGMInfo, IsPrevBGMInteractive), so each scene's PlayBGM chooses
 * to start, switch, re-select or resume based on what the previous scene left there. Parent and
 * child roles come from the virtual GenerateChildScene and RequireScene properties.
 */
using CRI.Adx2;

namespace SceneManage.Scene
{
    public abstract class BaseScene : UnityEngine.MonoBehaviour, IScene
    {
        [UnityEngine.SerializeField]
        private bool isOnBGM;
        [UnityEngine.SerializeField]
        private bool isInteractive;//インタラクティブBGM
        [UnityEngine.SerializeField]
        private bool isOptionalFadeExit;//フェードアウト演出を任意で実施
        [UnityEngine.SerializeField]
        private string bgmLabel = "BGM_MENU_TOP";
        [UnityEngine.SerializeField]
        private string selectorName = "Menu_Bgm_Selector";
        /// <summary>
        /// Combined with selectorFormat to form the selector label; the default "A" gives
        /// "SelectorLabel_A".
        /// </summary>
        [UnityEngine.SerializeField]
        protected string selectorID = "A";//前のシーンでHYの場合はBとかに切り替え
        private string selectorFormat = "SelectorLabel_{0}";
        protected Scenes currentScene;
        protected SceneData sceneData;
        protected Scenes requireScene = Scenes.None;
        /// <summary>シーンデータ</summary>
        public SceneData SceneData { get { return sceneData; } }

        /// <summary>初期化済みか</summary>
        public bool IsInit { get; set; }

        /// <summary>初期化が完了したか</summary>
        public bool IsInitEnd { get; protected set; }

        /// <summary>
        /// Read-only view of the inspector flag; nothing in this class acts on it.
        /// </summary>
        public bool IsOptionalFadeExit { get { return isOptionalFadeExit; } }

        /// <summary>現在のシーン</summary>
        public Scenes CurrentScene { get { return currentScene; } }

        /// <summary>
        /// シーン変更処理
        /// </summary>
        /// <param name="sceneEnum">次のシーン</param>
        /// <param name="sceneData">次シーンに渡す情報</param>
        public void ChangeScene(Scenes sceneEnum, Scenes[] addScenes = null, SceneData sceneData = null) { SceneLoader.Instance.ChangeScene(sceneEnum, sceneData, addScenes); }

        /// <summary>
        /// シーン加算処理
        /// </summary>
        /// <param name="sceneEnum">次のシーン</param>
        /// <param name="sceneData">次シーンに渡す情報</param>
        public void AddScene(Scenes sceneEnum, SceneData sceneData = null) { SceneLoader.Instance.AddScene(sceneEnum, sceneData); }

        /// <summary>
        /// ひとつ前のシーンに戻る処理(戻り先データはここで渡す)
        /// </summary>
        /// <param name="sceneData">前のシーンに渡す情報</param>
        public void PrevScene() { PrevScene(null); }
        public void PrevScene(SceneData sceneData = null) { SceneLoader.Instance.PrevScene(sceneData); }

        /// <summary>
        /// シーンデータの設定
        /// </summary>
        /// <param name="sceneData">シーンデータ</param>
        public void SetSceneData(Scenes sceneEnum, SceneData sceneData = null)
        {
            // Attaches the scene's identity and incoming data; sceneData may be null, in which
            // case SceneData returns null.
            currentScene = sceneEnum;
            this.sceneData = sceneData;
        }

        /// <summary>
        /// シーンが開いた際に呼ばれる処理
        /// </summary>
        public virtual void Init(System.Action initEndEvent = null)
        {
            // The callback runs before IsInitEnd becomes true and before any BGM starts, so code
            // in it still sees the scene as not finished initialising.
            if (initEndEvent != null)
            {
                initEndEvent();
            }

            IsInitEnd = true;

            // PlayBGM with no argument uses bgmLabel, which SetBGMLabel can change before Init
            // runs.
            if (isOnBGM == true) PlayBGM();
        }

        //-----サウンド処理:ここから-----
        public void SetBGMLabel(string label)
        {
            bgmLabel = label;
        }

        /// <summary>
        /// BGMの再生
        /// </summary>
        public void PlayBGM()
        {
            PlayBGM(bgmLabel);
        }
        public void PlayBGM(string label)
        {
            // labelのチェック
            if (string.IsNullOrEmpty(label) == true)
            {
                // A null or empty label returns before IsPrevBGMInteractive is updated, so the
                // previous scene's flag is kept.
                return;
            }

            // 現在のBGMが設定されていない場合
            if (SceneLoader.CurrentBGMInfo == null)
            {
                // 新規のBGMを再生します
                SceneLoader.CurrentBGM = label;
                // First BGM: record the label and store the playback handle; interactive scenes
                // start through the selector using selectorName and the formatted selector label.
                if (isInteractive == false) SceneLoader.CurrentBGMInfo = SoundManager.PlayBgm(label);
                else SceneLoader.CurrentBGMInfo = SoundManager.PlayBGMWithSelector(SceneLoader.CurrentBGM, selectorName, string.Format(selectorFormat, selectorID));
            }
            else if (isInteractive == true && SceneLoader.IsPrevBGMInteractive == true)
            {
                //インタラクティブBGM用の再生処理
                SoundManager.PlayBGMWithSelector(SceneLoader.CurrentBGM, selectorName, string.Format(selectorFormat, selectorID));
            }
            // 再生中のBGMと違う場合
            else if (SceneLoader.CurrentBGM != label || (isInteractive == true && SceneLoader.IsPrevBGMInteractive == false))
            {
                // 再生中のBGMは停止して
                SoundManager.Stop(SceneLoader.CurrentBGMInfo, -1);

                // 新規のBGMを再生します
                SceneLoader.CurrentBGM = label;
                // Reached when the label differs, or when moving from a non-interactive to an
                // interactive scene even with the same label; the old playback was stopped just
                // above. When both this scene and the previous one are interactive, the earlier
                // branch runs instead: it plays CurrentBGM through the selector without storing
                // the handle and without using label.
                if (isInteractive == false) SceneLoader.CurrentBGMInfo = SoundManager.PlayBgm(SceneLoader.CurrentBGM);
                else SceneLoader.CurrentBGMInfo = SoundManager.PlayBGMWithSelector(SceneLoader.CurrentBGM, selectorName, string.Format(selectorFormat, selectorID));
            }
            // 再生中のBGMと一緒だが、今のBGMが停止している場合
            else if (SoundManager.IsPlaying(SceneLoader.CurrentBGMInfo) == false)
            {
                // 停止中のBGMを再生
                SoundManager.Resume(SceneLoader.CurrentBGMInfo);
            }
            // 再生中のBGMと一緒 && 再生中(ポーズ中以外)の場合
            else
            {
                //”標準BGM再生中”⇒"標準BGM再生中”の時はBGMの切り替え
                if (SceneLoader.CurrentBGM != label)
                {
                    // 新規のBGMを再生します
                    SceneLoader.CurrentBGM = label;
                    SceneLoader.CurrentBGMInfo = SoundManager.PlayBgm(SceneLoader.CurrentBGM);
                }
            }
            // Recorded on every path past the empty-label check, so the next scene's PlayBGM can
            // tell whether interactive playback is already running.
            SceneLoader.IsPrevBGMInteractive = isInteractive;
        }

        public void BlockBGM(int blockID)
        {
            // Replays CurrentBGM with the given block ID; the returned handle is not stored, so
            // CurrentBGMInfo still refers to the earlier playback.
            SoundManager.PlayBgm(SceneLoader.CurrentBGM, blockID);
        }

        /// <summary>
        /// BGMの停止
        /// </summary>
        public void StopBGM()
        {
            // 再生中のBGMがなければ処理しない
            if (SceneLoader.CurrentBGMInfo == null) return;
            SoundManager.Stop(SceneLoader.CurrentBGMInfo, -1);
            // Clearing the handle makes the next PlayBGM take the start-new-BGM branch rather than
            // resume.
            SceneLoader.CurrentBGMInfo = null;
        }

        /// <summary>
        /// BGMの再生状態を取得
        /// </summary>
        public CriAtomExPlayback.Status GetBGMStatus() { return SoundManager.GetStatus(SceneLoader.CurrentBGMInfo); }
        //-----サウンド処理:ここまで-----

        /// <summary>生成する子シーンの種類</summary>
        public virtual Scenes GenerateChildScene { get { return Scenes.None; } }

        /// <summary>例外的に戻り先にするシーンの種類</summary>
        public virtual Scenes ExceptionPrevScene { get; set; }

        /// <summary>戻る時に表示しないシーンの種類</summary>
        public virtual Scenes[] DisablePrevScenes { get { return null; } }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void OnChangeChild() { }

        /// <summary>必要とする親シーンの種類</summary>
        public virtual Scenes RequireScene { get { return Scenes.None; } }

        /// <summary>
        /// シーン変更処理
        /// </summary>
        /// <param name="sceneEnum">次のシーン</param>
        /// <param name="sceneData">次シーンに渡す情報</param>
        public void ChangeChildScene(Scenes sceneEnum, SceneData sceneData = null) { SceneLoader.Instance.ChangeChildScenes(sceneEnum, sceneData, false); }

        /// <summary>
        /// 親シーンであるか
        /// </summary>
        /// <returns>子シーンを生成するか</returns>
        public bool IsParent()
        {
            // A scene is a parent only when a subclass overrides GenerateChildScene with a value
            // other than None; the base returns None.
            return GenerateChildScene != Scenes.None;
        }

        /// <summary>
        /// 子シーンであるか
        /// </summary>
        /// <returns>親シーンを必要とするか</returns>
        public bool IsChild()
        {
            // Likewise for RequireScene; since the two checks are independent, a scene can be both
            // parent and child.
            return RequireScene != Scenes.None;
        }
    }
}
