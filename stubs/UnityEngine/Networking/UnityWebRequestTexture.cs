// Stand-in for UnityEngine.Networking.UnityWebRequestTexture (the Unity engine is not available here).
using System;

namespace UnityEngine.Networking
{
    /// <summary>A GET whose body becomes a (placeholder) Texture2D through a DownloadHandlerTexture.</summary>
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }

        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }

        public static UnityWebRequest GetTexture(Uri uri) { return GetTexture(uri, false); }

        public static UnityWebRequest GetTexture(Uri uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }
}
