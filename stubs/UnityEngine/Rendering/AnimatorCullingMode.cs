// Stand-in for UnityEngine.AnimatorCullingMode (the Unity engine is not available here).
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }
}
