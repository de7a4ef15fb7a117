// Stand-in for UnityEngine.AssetBundleRequest (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// An asynchronous load of one asset from a bundle: done on a later frame than the one that
    /// started it. Reading asset before then loads it at once, as Unity does.
    /// </summary>
    public class AssetBundleRequest : AsyncOperation
    {
        private sealed class Poller
        {
            public AssetBundleRequest Owner;
            public bool Poll() { return Owner != null && Owner.PollFrame(); }
        }

        private readonly AssetBundle bundle;
        private readonly string assetName;
        private readonly Type type;
        private readonly int startFrame;
        private bool loaded;
        private Object loadedAsset;

        internal AssetBundleRequest(AssetBundle bundle, string assetName, Type type) : this(new Poller(), bundle, assetName, type) { }

        private AssetBundleRequest(Poller poller, AssetBundle bundle, string assetName, Type type) : base(poller.Poll)
        {
            this.bundle = bundle;
            this.assetName = assetName;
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
                    loadedAsset = bundle.LoadAsset(assetName, type);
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
