// Stand-in for UnityEngine.Events.UnityAction (the Unity engine is not available here).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
