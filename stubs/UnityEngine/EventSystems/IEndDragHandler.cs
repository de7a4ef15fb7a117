// Stand-in for UnityEngine.EventSystems.IEndDragHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>A drag ends.</summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
