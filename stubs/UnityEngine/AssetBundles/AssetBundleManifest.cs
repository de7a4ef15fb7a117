// Stand-in for UnityEngine.AssetBundleManifest (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The list of a platform's bundles with their hashes and dependencies, read from the manifest
    /// bundle's "AssetBundleManifest.json" entry (its form is written in AssetBundle.cs). Names are
    /// compared without regard to case.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        [Serializable]
        private class Entry
        {
            public string name = "";
            public string hash = "";
            public string[] dependencies = new string[0];
        }

        [Serializable]
        private class Data
        {
            public Entry[] bundles = new Entry[0];
        }

        private readonly List<Entry> bundles = new List<Entry>();
        private readonly Dictionary<string, Entry> byName = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        private AssetBundleManifest() { }

        internal static AssetBundleManifest FromJson(string json, string name)
        {
            var data = JsonUtility.FromJson<Data>(json) ?? new Data();
            var manifest = new AssetBundleManifest();
            manifest.name = name;
            foreach (var entry in data.bundles ?? new Entry[0])
            {
                if (entry == null || string.IsNullOrEmpty(entry.name) || manifest.byName.ContainsKey(entry.name)) continue;
                manifest.bundles.Add(entry);
                manifest.byName[entry.name] = entry;
            }
            return manifest;
        }

        public string[] GetAllAssetBundles() { return bundles.Select(b => b.name).ToArray(); }

        /// <summary>The bundle's hash; an invalid (default) hash for a bundle the manifest does not list.</summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Entry entry;
            if (assetBundleName == null || !byName.TryGetValue(assetBundleName, out entry)) return new Hash128();
            return Hash128.Parse(entry.hash);
        }

        private string[] GetDirectDependencies(string assetBundleName)
        {
            Entry entry;
            if (assetBundleName == null || !byName.TryGetValue(assetBundleName, out entry)) return new string[0];
            return (entry.dependencies ?? new string[0]).Where(d => !string.IsNullOrEmpty(d)).ToArray();
        }

        /// <summary>Every bundle the bundle needs, directly or through another, each once, nearest first.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var found = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { assetBundleName ?? "" };
            var pending = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (pending.Count > 0)
            {
                var next = pending.Dequeue();
                if (!seen.Add(next)) continue;
                found.Add(next);
                foreach (var dependency in GetDirectDependencies(next)) pending.Enqueue(dependency);
            }
            return found.ToArray();
        }
    }
}
