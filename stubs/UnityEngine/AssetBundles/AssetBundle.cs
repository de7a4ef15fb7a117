// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here).
//
// The on-the-wire form of a bundle, as the server stand-in serves it (and as the download cache
// keeps it): a zip archive whose entries are the bundle's assets, each named by its path inside
// the bundle with its file extension, e.g. "TutorialNavi.json", "chrProfile_01.png",
// "prefabs/NoteLane.prefab". What an entry gives depends on the type the code asks for:
//   - a ScriptableObject type: the entry's JSON, read with JsonUtility (e.g. "TutorialNavi.json");
//     an asset reference written there as an inline object is a sub-asset (a ScriptableObject
//     made from it, any other asset a blank one named by its "name");
//   - TextAsset: the entry's bytes (any extension);
//   - GameObject or a Component type: a placeholder prefab carrying the component, fields filled
//     (the entry's content is not read; an empty ".prefab" entry is enough), or, for an entry
//     written as JSON, the prefab it describes (see Prefab below);
//   - Texture2D or Sprite: a blank texture sized from the PNG or JPEG header, if the entry is one;
//   - anything else (AudioClip, Material, AnimationClip, ...): a blank placeholder named after the
//     entry (content not read).
// An asset name matches an entry by its path with or without the extension, or by its last path
// segment without the extension (so "Assets/X/chrProfile_01.png", "chrProfile_01" and
// "CharacterImages/Profile/chrProfile_01" all find "chrProfile_01.png"); case is ignored.
// A bundle that holds scenes needs no entries (an empty zip): SceneManager makes the scene from
// its name.
//
// The manifest bundle (the one named after the platform folder, e.g. ".../Android/Android") holds
// one entry "AssetBundleManifest.json":
//   {"bundles":[{"name":"Tutorial/TutorialNavi_3f2a9c01","hash":"<32 hex digits>",
//                "dependencies":["Common/Shared_0b1c2d3e"]}, ...]}
// where "name" is the bundle's name (its URL below the platform folder, compared without regard
// to case), "hash" its version (Hash128 as 32 hex digits) and "dependencies" the bundles it
// needs directly. (Where the game asks for the manifest and the bundles is written in the game's
// src/VELBEVEX/AssetBundle/AssetBundleUtil.cs.)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A loaded bundle: its entries kept in memory, each asset made once on first load. Unload(true)
    /// also destroys the assets made from it.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".yml", ".fnt", ".asset" };
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        private readonly Dictionary<string, byte[]> entries;
        private readonly Dictionary<(string, Type), Object> made = new Dictionary<(string, Type), Object>();
        private bool unloaded;

        static AssetBundle() { EngineHost.Resetting += () => loaded.Clear(); }

        private AssetBundle(string name, Dictionary<string, byte[]> entries)
        {
            this.name = name;
            this.entries = entries;
        }

        /// <summary>
        /// Reads a bundle in its wire form (a zip archive); throws InvalidDataException when the
        /// data is not one.
        /// </summary>
        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            if (data == null || data.Length == 0) throw new InvalidDataException("The AssetBundle data is empty.");
            var entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var archive = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        using (var stream = entry.Open())
                        using (var copy = new MemoryStream())
                        {
                            stream.CopyTo(copy);
                            entries[entry.FullName.Replace('\\', '/').Trim('/')] = copy.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException e)
            {
                throw new InvalidDataException("The AssetBundle '" + name + "' could not be loaded: its data is not a bundle (" + e.Message + ")");
            }
            var bundle = new AssetBundle(name, entries);
            loaded.Add(bundle);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            if (unloaded) return null;
            var entry = FindEntry(name, type);
            if (entry == null) return null;
            var key = (entry, type);
            if (made.TryGetValue(key, out var kept) && IsAlive(kept)) return kept;
            var asset = Make(entry, type);
            if (IsAlive(asset)) made[key] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            return new AssetBundleRequest(this, name, typeof(T));
        }

        /// <summary>Frees the bundle; with true the assets made from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloaded) return;
            unloaded = true;
            loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var asset in made.Values.Where(IsAlive).ToList()) EngineLoop.DestroyNow(asset);
            made.Clear();
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in loaded.ToList()) bundle.Unload(unloadAllObjects);
        }

        /// <summary>The entry for the name: its exact path, its path without extension, else its last segment without extension.</summary>
        private string FindEntry(string name, Type type)
        {
            var wanted = name.Replace('\\', '/').Trim('/');
            if (entries.ContainsKey(wanted)) return entries.Keys.First(k => string.Equals(k, wanted, StringComparison.OrdinalIgnoreCase));
            var wantedStem = StripExtension(wanted);
            var wantedLast = StripExtension(wanted.Substring(wanted.LastIndexOf('/') + 1));
            var byPath = entries.Keys.Where(k => string.Equals(StripExtension(k), wantedStem, StringComparison.OrdinalIgnoreCase)).ToList();
            if (byPath.Count > 0) return Prefer(byPath, type);
            var byLast = entries.Keys.Where(k => string.Equals(StripExtension(k.Substring(k.LastIndexOf('/') + 1)), wantedLast, StringComparison.OrdinalIgnoreCase)).ToList();
            return byLast.Count > 0 ? Prefer(byLast, type) : null;
        }

        /// <summary>Among entries of one name, a text entry for data types, another for art.</summary>
        private static string Prefer(List<string> candidates, Type type)
        {
            bool wantsText = typeof(ScriptableObject).IsAssignableFrom(type) || typeof(TextAsset).IsAssignableFrom(type) || type == typeof(AssetBundleManifest);
            var match = candidates.FirstOrDefault(k => IsText(k) == wantsText);
            return match ?? candidates[0];
        }

        private static bool IsText(string entry) { return TextExtensions.Contains(Path.GetExtension(entry).ToLowerInvariant()); }

        private static string StripExtension(string path)
        {
            var slash = path.LastIndexOf('/');
            var dot = path.LastIndexOf('.');
            return dot > slash ? path.Substring(0, dot) : path;
        }

        private Object Make(string entry, Type type)
        {
            var bytes = entries[entry];
            var assetName = StripExtension(entry.Substring(entry.LastIndexOf('/') + 1));
            if (type == typeof(Object))
                type = IsText(entry) ? typeof(TextAsset) : typeof(GameObject);
            if (type == typeof(AssetBundleManifest))
                return AssetBundleManifest.FromJson(System.Text.Encoding.UTF8.GetString(bytes), assetName);
            if (typeof(TextAsset).IsAssignableFrom(type))
                return type == typeof(TextAsset) ? new TextAsset(bytes, assetName) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var instance = ScriptableObject.CreateInstance(type);
                try
                {
                    var json = System.Text.Encoding.UTF8.GetString(bytes);
                    JsonUtility.FromJsonOverwrite(json, instance);
                    SubAssets(instance, json);
                }
                catch (ArgumentException e)
                {
                    Debug.LogError("AssetBundle.LoadAsset: " + entry + " in " + name + " is not valid JSON for " + type.Name + ": " + e.Message);
                    return null;
                }
                instance.name = assetName;
                return instance;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = bytes.Length > 0 && bytes[0] == (byte)'{' ? Prefab(bytes) : EngineLoop.CreatePrefabPlaceholder(StripExtension(entry), type == typeof(GameObject) ? null : type);
                if (go == null) return null;
                return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return Texture(bytes, assetName);
            if (type == typeof(Sprite))
            {
                var texture = Texture(bytes, assetName);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = assetName;
                return sprite;
            }
            return Placeholder(type, assetName);
        }

        /// <summary>
        /// An asset reference written inline as an object is a sub-asset of the bundle: a
        /// ScriptableObject made from that object, any other asset a blank one named by its "name".
        /// </summary>
        private static void SubAssets(ScriptableObject target, string json)
        {
            using (var doc = System.Text.Json.JsonDocument.Parse(json)) SubAsset(target, target.GetType(), doc.RootElement, null, true);
        }

        /// <summary>
        /// A prefab entry written as JSON: {"name":..,"components":[{"type":"Namespace.Class","data":{fields}}],
        /// "children":[nodes]}; in the data a reference to an object of the prefab is {"path":"Child/Grandchild"}
        /// ("" for the root), null for none. Fields left out are filled as the engine fills a placeholder's.
        /// </summary>
        internal static GameObject Prefab(byte[] bytes)
        {
            EngineLoop.AssetDepth++;
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(bytes))
                {
                    var made = new List<(Component, System.Text.Json.JsonElement)>();
                    var root = Node(doc.RootElement, null, made);
                    foreach (var (c, data) in made)
                    {
                        JsonUtility.FromJsonOverwrite(data.GetRawText(), c);
                        SubAsset(c, c.GetType(), data, root.transform, true);
                        SerializedData.Fill(c, 1);
                        foreach (var f in SerializedData.SerializedFields(c.GetType())) // a reference written null stays empty
                            if (typeof(Object).IsAssignableFrom(f.FieldType) && data.TryGetProperty(f.Name, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Null) f.SetValue(c, null);
                    }
                    return root;
                }
            }
            finally { EngineLoop.AssetDepth--; }
        }

        private static GameObject Node(System.Text.Json.JsonElement e, Transform parent, List<(Component, System.Text.Json.JsonElement)> made)
        {
            var go = new GameObject(e.GetProperty("name").GetString());
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out var list))
                foreach (var c in list.EnumerateArray())
                {
                    var name = c.GetProperty("type").GetString();
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
                    made.Add((go.AddComponentRaw(type), c.GetProperty("data")));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Node(child, go.transform, made);
            return go;
        }

        private static object SubAsset(object value, Type type, System.Text.Json.JsonElement e, Transform root, bool top = false)
        {
            if (e.ValueKind == System.Text.Json.JsonValueKind.Array && type.IsArray)
            {
                var array = value as Array ?? Array.CreateInstance(type.GetElementType(), e.GetArrayLength());
                for (int i = 0; i < array.Length && i < e.GetArrayLength(); i++) array.SetValue(SubAsset(array.GetValue(i), type.GetElementType(), e[i], root), i);
                return array;
            }
            if (e.ValueKind != System.Text.Json.JsonValueKind.Object || e.TryGetProperty("instanceID", out _)) return value;
            if (!top && typeof(Object).IsAssignableFrom(type))
            {
                if (root != null && e.TryGetProperty("path", out var path))
                {
                    var at = path.GetString() == "" ? root : root.Find(path.GetString());
                    return type == typeof(GameObject) ? at.gameObject : typeof(Transform).IsAssignableFrom(type) ? (object)at : at.GetComponent(type);
                }
                if (type.IsAbstract) return value;
                if (!typeof(ScriptableObject).IsAssignableFrom(type))
                    return Placeholder(type, e.TryGetProperty("name", out var n) ? n.GetString() : type.Name);
                var sub = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(e.GetRawText(), sub);
                value = sub;
            }
            if (value == null || type.IsPrimitive || value is string) return value;
            foreach (var f in SerializedData.SerializedFields(value.GetType()))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(value, SubAsset(f.GetValue(value), f.FieldType, v, root));
            return value;
        }

        private static Texture2D Texture(byte[] bytes, string assetName)
        {
            var texture = new Texture2D(2, 2);
            if (bytes.Length > 0) texture.LoadImage(bytes);
            texture.name = assetName;
            return texture;
        }

        /// <summary>A blank asset of the type (for an abstract type, the nearest concrete engine subclass).</summary>
        private static Object Placeholder(Type type, string assetName)
        {
            var concrete = type;
            if (concrete.IsAbstract)
            {
                concrete = typeof(Object).Assembly.GetTypes()
                    .Where(t => !t.IsAbstract && type.IsAssignableFrom(t))
                    .OrderBy(t => { int d = 0; for (var b = t; b != null; b = b.BaseType) d++; return d; })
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
            asset.name = assetName;
            return asset;
        }
    }
}
