/*
 * Builds every persistent manager at startup from prefabs under Resources. A static hook runs
 * before the first scene loads and creates one Generator object, and its Start coroutine
 * instantiates each manager, calls its Init, registers network error dialogs, waits a frame and
 * then sets IsGenerated for code that must wait for the managers.
 */
using System.Collections;
using CRI.Adx2;
using ValdeNor;
using ValdeNor.Download;
using ValdeNor.Tutorial;
using SceneManage;
using SceneManage.Scene;
using UnityEngine;

namespace Game.Require
{
    /// <summary>
    /// 起動時に常駐マネージャーを生成する
    /// </summary>
    public class Generator : MonoBehaviour
    {
        /// <summary>常駐マネージャーの生成が終わったか</summary>
        public static bool IsGenerated { get; private set; }

        /// <summary>
        /// BeforeSceneLoad runs this once per play session, before any scene object's Awake.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Generate()
        {
            var generator = new GameObject(typeof(Generator).Name).AddComponent<Generator>();
            // Keeping the Generator alive across loads lets its Start finish, and keeps OnDestroy
            // from resetting IsGenerated when a scene changes.
            DontDestroyOnLoad(generator.gameObject);
        }

        private IEnumerator Start()
        {
            // SceneLoaderはLoadingProgressのAwakeで参照されるので先に生成する
            Create<SceneLoader>();
            // Managers are created one after another in this order, so a manager whose Awake or
            // Init looks up another through Instance must come after it.
            Create<SceneTransitionFade>();
            Create<SoundManager>();
            Create<PopupManager>();
            Create<LoadingProgress>();
            Create<CameraManager>();
            Create<DownloadManager>();
            Create<TutorialManager>();
            Create<SocialPlatformManager>();
            Create<LocalNotificationManager>();
            // エラーレベルごとのダイアログを登録する
            NetworkErrorHandlers.Initialize();
            // One frame passes before the flag turns true, so code that waits on IsGenerated
            // starts only after the managers have existed for a full frame.
            yield return null;

            IsGenerated = true;
        }

        private static T Create<T>() where T : DontDestroy<T>
        {
            // The prefab must sit at Resources/<type name> with T on its root; if Load finds
            // nothing it returns null and Instantiate throws. Instantiate runs the new object's
            // Awake at once, so Instance is set before Init runs.
            var instance = Instantiate(Resources.Load<T>(typeof(T).Name));
            // Renaming drops the "(Clone)" suffix that Instantiate adds.
            instance.name = typeof(T).Name;
            instance.Init();
            return instance;
        }

        private void OnDestroy()
        {
            IsGenerated = false;
        }
    }
}
