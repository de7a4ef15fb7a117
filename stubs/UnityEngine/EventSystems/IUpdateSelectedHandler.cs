// Stand-in for UnityEngine.EventSystems.IUpdateSelectedHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>Every frame while the object is selected.</summary>
    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }
}
