// Stand-in for UnityEngine.Networking.DownloadHandler (the Unity engine is not available here).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Receives a response body. Subclasses override Unity's scripted-handler callbacks:
    /// ReceiveContentLengthHeader and ReceiveData run on the transfer's own thread as the body
    /// arrives (return false from ReceiveData to abort); CompleteContent runs on the main thread, on
    /// the frame the request is seen done, once the whole body was received (also for a 4xx/5xx
    /// reply; not after a connection error or abort). isDone is true from that frame on.
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        private volatile bool done;
        internal string contentType;

        public bool isDone { get { return done; } }

        public byte[] data { get { return GetData(); } }

        public string text { get { return GetText(); } }

        /// <summary>The error of the transfer, as UnityWebRequest.error; null while none.</summary>
        public string error { get; internal set; }

        protected virtual byte[] GetData() { return null; }

        /// <summary>The data as text, in the charset the Content-Type names, else UTF-8.</summary>
        protected virtual string GetText()
        {
            var bytes = GetData();
            if (bytes == null) return null;
            return TextEncoding().GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }

        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }

        protected virtual void CompleteContent() { }

        protected virtual float GetProgress() { return 0f; }

        public virtual void Dispose() { }

        /// <summary>The encoding the response's Content-Type names, else UTF-8.</summary>
        protected Encoding TextEncoding()
        {
            if (!string.IsNullOrEmpty(contentType))
            {
                foreach (var part in contentType.Split(';'))
                {
                    var p = part.Trim();
                    if (!p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase)) continue;
                    try { return Encoding.GetEncoding(p.Substring(8).Trim('"', '\'', ' ')); }
                    catch (ArgumentException) { }
                }
            }
            return new UTF8Encoding(false);
        }

        // ---- called by UnityWebRequest ----

        internal void OnContentLength(ulong length) { ReceiveContentLengthHeader(length); }
        internal bool OnData(byte[] buffer, int length) { return ReceiveData(buffer, length); }

        /// <summary>On the transfer's thread when it ends, successfully or not: release what the transfer held (an open file).</summary>
        internal virtual void OnTransferEnded(bool bodyComplete) { }

        /// <summary>On the main thread, on the frame the request is seen done.</summary>
        internal void OnRequestDone(bool bodyComplete, string errorText)
        {
            error = errorText;
            try
            {
                if (bodyComplete) CompleteContent();
            }
            finally
            {
                done = true;
            }
        }

        internal float Progress() { return GetProgress(); }
    }
}
