// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The base of every interface that ExecuteEvents delivers events to.</summary>
    public interface IEventSystemHandler
    {
    }
}
