// Stand-in for UnityEngine.GradientColorKey (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>A colour at a time (0..1) of a Gradient.</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
