// Stand-in for UnityEngine.EventSystems.IPointerExitHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer leaves the object.</summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
