// Stand-in for UnityEngine.WWW (the Unity engine is not available here).
using System;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// Unity's older download class, built on UnityWebRequest as in Unity: it starts at once and is
    /// done on a later frame. error is null on success, the connection error's text, or for an
    /// HTTP error reply its status ("404 Not Found").
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e) { return WebEncoding.UrlEncode(s, e); }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e) { return WebEncoding.UrlDecode(s, e); }

        public string url { get { return request.url; } }
        public bool isDone { get { return request.isDone; } }
        public float progress { get { return request.downloadProgress; } }
        public override bool keepWaiting { get { return !request.isDone; } }

        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isNetworkError || request.result == UnityWebRequest.Result.DataProcessingError) return request.error;
                return request.HttpStatusText;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!request.isDone) return new byte[0];
                return request.downloadHandler.data ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                if (!request.isDone) return "";
                return request.downloadHandler.text ?? "";
            }
        }

        public void Dispose() { request.Dispose(); }
    }
}
