// Stand-in for UnityEngine.GradientAlphaKey (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>An alpha value at a time (0..1) of a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
