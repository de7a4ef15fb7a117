// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer is pressed and released on the same object.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
