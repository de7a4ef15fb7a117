// Stand-in for UnityEngine.TextAnchor (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>Where text (or a layout group's children) sits within its rectangle.</summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }
}
