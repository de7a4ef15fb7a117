// Stand-in for UnityEngine.GradientMode (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>How a Gradient computes colours between its keys.</summary>
    public enum GradientMode
    {
        /// <summary>Linear blend between the neighbouring keys.</summary>
        Blend = 0,
        /// <summary>The colour of the next key, with no blending.</summary>
        Fixed = 1,
    }
}
