// Stand-in for UnityEngine.FilterMode (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>How a texture is filtered when sampled.</summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }
}
