// Stand-in for UnityEngine.EventSystems.IScrollHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The scroll wheel moves over the object.</summary>
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
