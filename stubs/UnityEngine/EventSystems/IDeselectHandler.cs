// Stand-in for UnityEngine.EventSystems.IDeselectHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The object stops being the selected object.</summary>
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
