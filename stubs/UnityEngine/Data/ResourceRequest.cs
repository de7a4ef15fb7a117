// Stand-in for UnityEngine.ResourceRequest (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// An asynchronous Resources load: done on a later frame than the one that started it. Reading
    /// asset before then loads it at once, as Unity does.
    /// </summary>
    public class ResourceRequest : AsyncOperation
    {
        private sealed class Poller
        {
            public ResourceRequest Owner;
            public bool Poll() { return Owner != null && Owner.PollFrame(); }
        }

        private readonly string path;
        private readonly Type type;
        private readonly int startFrame;
        private bool loaded;
        private Object loadedAsset;

        internal ResourceRequest(string path, Type type) : this(new Poller(), path, type) { }

        private ResourceRequest(Poller poller, string path, Type type) : base(poller.Poll)
        {
            this.path = path;
            this.type = type;
            startFrame = Time.frameCount;
            poller.Owner = this;
        }

        public Object asset
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    loadedAsset = Resources.Load(path, type);
                }
                return loadedAsset;
            }
        }

        private bool PollFrame()
        {
            if (Time.frameCount <= startFrame) return false;
            var unused = asset;
            return true;
        }
    }
}
