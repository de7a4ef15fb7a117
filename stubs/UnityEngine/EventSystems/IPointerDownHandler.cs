// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer is pressed on the object.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
