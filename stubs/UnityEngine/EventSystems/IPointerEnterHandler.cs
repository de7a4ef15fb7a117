// Stand-in for UnityEngine.EventSystems.IPointerEnterHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer enters the object.</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
