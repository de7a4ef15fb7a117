// Stand-in for UnityEngine.AnimatorUpdateMode (the Unity engine is not available here).
namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }
}
