// Stand-in for UnityEngine.Caching (the Unity engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The download cache of asset bundles, kept on disk under Application.temporaryCachePath
    /// ("UnityCache"), so it lasts from one start to the next. A bundle is kept per URL and hash:
    /// the URL counts without its scheme, host, port and query, and without regard to case (so
    /// "http://h:1/resource/Android/ui_1?t=5" and "http://h:2/resource/android/UI_1" are one
    /// bundle), as Unity keys its cache on the bundle's name rather than on the whole address.
    /// </summary>
    public sealed class Caching
    {
        private const string DataFile = "__data";

        private Caching() { }

        private static string Root { get { return Path.Combine(Application.temporaryCachePath, "UnityCache"); } }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return CachedFile(url, hash) != null;
        }

        /// <summary>Deletes every cached bundle; true once the cache is empty.</summary>
        public static bool ClearCache()
        {
            var root = Root;
            try
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
            catch (IOException e)
            {
                Debug.LogWarning("Caching.ClearCache: " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.LogWarning("Caching.ClearCache: " + e.Message);
            }
            return !Directory.Exists(root);
        }

        /// <summary>The cached file of that version of the bundle; null when it is not cached or the hash is not valid.</summary>
        internal static string CachedFile(string url, Hash128 hash)
        {
            if (!hash.isValid || string.IsNullOrEmpty(url)) return null;
            var file = Path.Combine(Root, Key(url), hash.ToString(), DataFile);
            return File.Exists(file) ? file : null;
        }

        /// <summary>Keeps the bundle's data as that version; older versions stay until ClearCache.</summary>
        internal static void Store(string url, Hash128 hash, byte[] data)
        {
            if (!hash.isValid || string.IsNullOrEmpty(url) || data == null) return;
            var dir = Path.Combine(Root, Key(url), hash.ToString());
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, DataFile);
            var partial = file + ".tmp";
            File.WriteAllBytes(partial, data);
            File.Move(partial, file, true);
        }

        /// <summary>The URL's path, lower case, without query or fragment, as one folder name.</summary>
        private static string Key(string url)
        {
            string path = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)) path = uri.AbsolutePath;
            else
            {
                int cut = path.IndexOfAny(new[] { '?', '#' });
                if (cut >= 0) path = path.Substring(0, cut);
            }
            path = Uri.UnescapeDataString(path).Replace('\\', '/').Trim('/').ToLowerInvariant();
            return Uri.EscapeDataString(path);
        }
    }
}
