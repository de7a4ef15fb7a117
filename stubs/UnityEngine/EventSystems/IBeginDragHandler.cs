// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>A drag begins.</summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
