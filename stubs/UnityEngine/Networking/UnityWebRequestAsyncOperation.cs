// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (the Unity engine is not available here).
namespace UnityEngine.Networking
{
    /// <summary>What SendWebRequest returns: done on the frame the engine loop sees the transfer ended (never the frame it was sent); progress follows downloadProgress.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private sealed class Poller
        {
            public UnityWebRequestAsyncOperation Owner;
            public bool Poll() { return Owner != null && Owner.PollFrame(); }
        }

        private readonly int startFrame;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) : this(new Poller(), request) { }

        private UnityWebRequestAsyncOperation(Poller poller, UnityWebRequest request) : base(poller.Poll)
        {
            webRequest = request;
            startFrame = Time.frameCount;
            poller.Owner = this;
        }

        public UnityWebRequest webRequest { get; internal set; }

        private bool PollFrame()
        {
            bool done = webRequest.PollDone(startFrame);
            progress = webRequest.downloadProgress;
            return done;
        }
    }
}
