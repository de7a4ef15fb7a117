// Stand-in for UnityEngine.Networking.DownloadHandlerBuffer (the Unity engine is not available here).
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>Keeps the response body in memory: data (the bytes) and text.</summary>
    public class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly object gate = new object();
        private MemoryStream buffer = new MemoryStream();
        private ulong expected;

        public DownloadHandlerBuffer() { }

        public static string GetContent(UnityWebRequest www)
        {
            return UnityWebRequest.CheckedDownloadHandler<DownloadHandlerBuffer>(www).text;
        }

        protected override byte[] GetData()
        {
            lock (gate) return buffer == null ? null : buffer.ToArray();
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            lock (gate)
            {
                if (buffer == null) return false;
                buffer.Write(data, 0, dataLength);
                return true;
            }
        }

        protected override void ReceiveContentLengthHeader(ulong contentLength) { expected = contentLength; }

        protected override float GetProgress()
        {
            if (isDone) return 1f;
            lock (gate)
            {
                if (buffer == null || expected == 0) return 0f;
                return System.Math.Min(1f, buffer.Length / (float)expected);
            }
        }

        public override void Dispose()
        {
            lock (gate) buffer = null;
        }

        /// <summary>The bytes received so far, without copying them twice (for subclasses in this assembly).</summary>
        internal byte[] Bytes() { return GetData(); }
    }
}
