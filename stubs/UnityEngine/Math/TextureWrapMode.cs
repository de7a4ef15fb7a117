// Stand-in for UnityEngine.TextureWrapMode (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>How texture coordinates outside 0..1 are treated.</summary>
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }
}
