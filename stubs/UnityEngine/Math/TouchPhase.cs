// Stand-in for UnityEngine.TouchPhase (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>The stage of a finger touch in the current frame.</summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }
}
