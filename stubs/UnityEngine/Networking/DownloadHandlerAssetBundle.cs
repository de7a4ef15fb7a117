// Stand-in for UnityEngine.Networking.DownloadHandlerAssetBundle (the Unity engine is not available here).
using System;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Receives a bundle in its wire form (a zip archive, see AssetBundle.cs) and loads it once the
    /// whole body has arrived without error; with a valid hash the bundle is also kept in the
    /// download cache. Data that is not a bundle fails the request (a data processing error, with
    /// the reason as its error) and gives no bundle.
    /// </summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandlerBuffer
    {
        private readonly string url;
        private readonly Hash128 hash;
        private AssetBundle bundle;

        /// <summary>True when the request reads the bundle from the cache, which then is not written again.</summary>
        internal bool fromCache;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            this.url = url;
        }

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
            this.url = url;
            this.hash = hash;
        }

        public AssetBundle assetBundle { get { return bundle; } }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return UnityWebRequest.CheckedDownloadHandler<DownloadHandlerAssetBundle>(www).assetBundle;
        }

        protected override void CompleteContent()
        {
            if (!string.IsNullOrEmpty(error)) return;
            var data = Bytes();
            bundle = AssetBundle.FromBytes(data, BundleName());
            if (!fromCache) Caching.Store(url, hash, data);
        }

        /// <summary>The URL's last path segment, without the query.</summary>
        private string BundleName()
        {
            var path = url ?? string.Empty;
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) path = path.Substring(0, cut);
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
        }
    }
}
