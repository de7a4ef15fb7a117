// Stand-in for UnityEngine.EventSystems.IDropHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>A drag is released over the object.</summary>
    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
