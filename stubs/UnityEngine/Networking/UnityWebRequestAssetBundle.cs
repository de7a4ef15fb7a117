// Stand-in for UnityEngine.Networking.UnityWebRequestAssetBundle (the Unity engine is not available here).
using System;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A GET whose body becomes an AssetBundle through a DownloadHandlerAssetBundle. With a valid
    /// hash the bundle goes through the download cache (Caching): a version already cached is read
    /// from the cache without asking the server, and a version fetched is kept there.
    /// </summary>
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null);
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            var handler = new DownloadHandlerAssetBundle(uri, hash, crc);
            var cached = Caching.CachedFile(uri, hash);
            if (cached != null) handler.fromCache = true;
            return new UnityWebRequest(cached != null ? new Uri(cached).AbsoluteUri : uri, UnityWebRequest.kHttpVerbGET, handler, null);
        }
    }
}
