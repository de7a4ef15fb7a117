// Stand-in for UnityEngine.EventSystems.IInitializePotentialDragHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>A press on an object that can be dragged, before any drag begins.</summary>
    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }
}
