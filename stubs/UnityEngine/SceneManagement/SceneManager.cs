// Stand-in for UnityEngine.SceneManagement.SceneManager (the Unity engine is not available here):
// a scene named N is made of one root object named N carrying the scene's controller (the
// MonoBehaviour class of that name, or the one the host's table names), its inspector fields
// filled as the scene file would hold them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<SceneRecord> loaded = new List<SceneRecord>();
        private static SceneRecord active;
        internal static SceneRecord DontDestroyScene { get; private set; } = new SceneRecord("DontDestroyOnLoad");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static SceneRecord ActiveRecord
        {
            get
            {
                if (active == null) { active = new SceneRecord(""); loaded.Add(active); }
                return active;
            }
            set { active = value; }
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = null;
            DontDestroyScene = new SceneRecord("DontDestroyOnLoad");
        }

        public static int sceneCount { get { return loaded.Count; } }
        /// <summary>
        /// Counts the loaded scenes here, unlike Unity, which counts the scenes listed in the build
        /// settings.
        /// </summary>
        public static int sceneCountInBuildSettings { get { return loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(ActiveRecord); }
        public static bool SetActiveScene(Scene scene) { if (scene.record == null || !loaded.Contains(scene.record)) return false; active = scene.record; return true; }
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= loaded.Count) throw new ArgumentException("Invalid scene index");
            return new Scene(loaded[index]);
        }
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(r => r.name == name)); }

        /// <summary>
        /// Loads at once, within this call, unlike Unity, whose LoadScene finishes loading in the
        /// next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { LoadNow(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadNow(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = null;
            op = new AsyncOperation(() =>
            {
                if (!op.allowSceneActivation) { op.progress = 0.9f; return false; }
                LoadNow(sceneName, mode);
                return true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var record = loaded.FirstOrDefault(r => r.name == sceneName);
            if (record == null) { Debug.LogError("Scene to unload is invalid: " + sceneName); return null; }
            return new AsyncOperation(() => { Unload(record); return true; });
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return scene.record == null ? null : UnloadSceneAsync(scene.name); }

        private static void Unload(SceneRecord record)
        {
            if (!loaded.Contains(record)) return;
            foreach (var root in record.roots.ToList()) EngineLoop.DestroyNow(root);
            record.isLoaded = false;
            loaded.Remove(record);
            if (active == record) active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(record));
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            var record = new SceneRecord(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in loaded.ToList())
                {
                    // Objects made before the first scene (BeforeSceneLoad) belong to it.
                    if (old.name == "" ) { foreach (var r in old.roots.ToList()) { r.MoveToScene(record); } loaded.Remove(old); continue; }
                    Unload(old);
                }
                Time.levelLoadTime = Time.time;
            }
            loaded.Add(record);
            var previous = active;
            active = record;
            EngineLoop.Suspended++;
            GameObject root;
            try
            {
                root = new GameObject(sceneName);
                root.isPlaceholder = true;
                var controller = EngineHost.ControllerType(sceneName);
                if (controller != null)
                {
                    foreach (var required in SerializedData.RequiredComponents(controller)) if (root.GetComponent(required) == null) root.AddComponentRaw(required);
                    var c = root.AddComponentRaw(controller);
                    SerializedData.Fill(c, 0);
                }
            }
            finally { EngineLoop.Suspended--; }
            if (mode == LoadSceneMode.Additive && previous != null && loaded.Contains(previous)) active = previous;
            root.Activate();
            sceneLoaded?.Invoke(new Scene(record), mode);
        }
    }
}
