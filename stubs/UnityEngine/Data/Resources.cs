// Stand-in for UnityEngine.Resources (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the folder "Resources" beside the running program (the build copies the
    /// repository's Resources/ there). A ScriptableObject is read from &lt;path&gt;.json with
    /// JsonUtility; a TextAsset from &lt;path&gt;.txt, .json, .csv, .bytes (and a few other text
    /// extensions); a GameObject or Component is a placeholder prefab made by the engine loop (or
    /// the prefab that a &lt;path&gt;.prefab JSON file describes, see AssetBundle.Prefab); any
    /// other asset type (Sprite, Texture2D, Material, AudioClip...) is a blank placeholder named
    /// after the file. A missing ScriptableObject or TextAsset gives null, as in Unity. Paths are
    /// matched without regard to case, like Unity's. Loaded assets are kept, so loading the same
    /// path twice gives the same object until UnloadAsset or the engine is reset.
    /// </summary>
    public sealed class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".yml", ".fnt" };
        private static readonly string[] JsonExtensions = { ".json" };

        private static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Overrides the Resources folder (for tests); null for the folder beside the program.</summary>
        internal static string rootOverride;

        static Resources() { EngineHost.Resetting += Forget; }

        private Resources() { }

        internal static string Root { get { return rootOverride ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null) throw new ArgumentNullException("systemTypeInstance");
            if (path == null) throw new ArgumentNullException("path");
            if (!typeof(Object).IsAssignableFrom(systemTypeInstance)) return null;
            path = Normalize(path);
            var key = (path.ToLowerInvariant(), systemTypeInstance);
            if (assets.TryGetValue(key, out var cached) && Object.IsAlive(cached)) return cached;
            var asset = LoadUncached(path, systemTypeInstance);
            if (Object.IsAlive(asset)) assets[key] = asset; else assets.Remove(key);
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (path == null) throw new ArgumentNullException("path");
            return new ResourceRequest(path, type);
        }

        /// <summary>Drops the asset from what Resources keeps, so the next Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
                throw new ArgumentException("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
            if (ReferenceEquals(assetToUnload, null)) return;
            foreach (var key in assets.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
                assets.Remove(key);
        }

        /// <summary>Done on the next frame; the kept assets stay (nothing here tracks which are used).</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            int start = Time.frameCount;
            return new AsyncOperation(() => Time.frameCount > start);
        }

        private static void Forget()
        {
            assets.Clear();
            prefabs.Clear();
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        private static Object LoadUncached(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object))
            {
                // Untyped: a text file if there is one, else a prefab.
                var text = LoadText(path, name);
                if (text != null) return text;
                return LoadPrefab(path, typeof(GameObject));
            }
            if (typeof(TextAsset).IsAssignableFrom(type))
                return type == typeof(TextAsset) ? LoadText(path, name) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return LoadScriptableObject(path, name, type);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                return LoadPrefab(path, type);
            return Placeholder(type, name);
        }

        private static TextAsset LoadText(string path, string name)
        {
            var file = FindFile(path, TextExtensions);
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file), name);
        }

        private static ScriptableObject LoadScriptableObject(string path, string name, Type type)
        {
            if (type.IsAbstract) return null;
            var file = FindFile(path, JsonExtensions);
            if (file == null) return null;
            var instance = ScriptableObject.CreateInstance(type);
            try
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), instance);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Resources.Load: " + file + " is not valid JSON for " + type.Name + ": " + e.Message);
                return null;
            }
            instance.name = name;
            return instance;
        }

        private static Object LoadPrefab(string path, Type type)
        {
            var key = path.ToLowerInvariant();
            bool wantsComponent = type != typeof(GameObject);
            if (prefabs.TryGetValue(key, out var go) && Object.IsAlive(go))
            {
                if (!wantsComponent) return go;
                var existing = go.GetComponent(type);
                if (existing != null) return existing;
            }
            var described = FindFile(path, new[] { ".prefab" }); // a prefab written as JSON (see AssetBundle.Prefab)
            go = described != null ? AssetBundle.Prefab(File.ReadAllBytes(described)) : EngineLoop.CreatePrefabPlaceholder(path, wantsComponent ? type : null);
            if (go == null) return null;
            prefabs[key] = go;
            return wantsComponent ? (Object)go.GetComponent(type) : go;
        }

        /// <summary>A blank asset of the type (for abstract types, a concrete engine subclass), named after the file.</summary>
        private static Object Placeholder(Type type, string name)
        {
            var concrete = type;
            if (concrete.IsAbstract)
            {
                concrete = typeof(Object).Assembly.GetTypes()
                    .Where(t => !t.IsAbstract && type.IsAssignableFrom(t))
                    .OrderBy(t => Depth(t))
                    .FirstOrDefault();
                if (concrete == null) return null;
            }
            Object asset;
            try
            {
                asset = (Object)Activator.CreateInstance(concrete, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
            asset.name = name;
            return asset;
        }

        private static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        /// <summary>The file for path with one of the extensions, tried exactly, then without regard to case.</summary>
        private static string FindFile(string path, string[] extensions)
        {
            var root = Root;
            foreach (var ext in extensions)
            {
                var exact = Path.Combine(root, path + ext);
                if (File.Exists(exact)) return exact;
            }
            if (!Directory.Exists(root)) return null;
            var parts = path.Split('/');
            var dir = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var next = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                dir = next;
            }
            var files = Directory.EnumerateFiles(dir).ToList();
            foreach (var ext in extensions)
            {
                var wanted = parts[parts.Length - 1] + ext;
                var match = files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), wanted, StringComparison.OrdinalIgnoreCase));
                if (match != null) return match;
            }
            return null;
        }
    }
}
