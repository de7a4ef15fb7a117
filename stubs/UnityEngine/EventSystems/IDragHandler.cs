// Stand-in for UnityEngine.EventSystems.IDragHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer moves during a drag.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
