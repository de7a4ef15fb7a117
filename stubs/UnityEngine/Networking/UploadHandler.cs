// Stand-in for UnityEngine.Networking.UploadHandler (the Unity engine is not available here).
using System;

namespace UnityEngine.Networking
{
    /// <summary>A request body: the bytes sent and their Content-Type.</summary>
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        internal volatile bool sent;

        internal UploadHandler() { }

        public byte[] data { get { return payload; } }

        /// <summary>The Content-Type sent with the body; "application/octet-stream" when none is set.</summary>
        public string contentType { get; set; }

        public float progress { get { return sent ? 1f : 0f; } }

        public virtual void Dispose() { }
    }
}
