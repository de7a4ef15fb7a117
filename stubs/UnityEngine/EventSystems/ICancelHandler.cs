// Stand-in for UnityEngine.EventSystems.ICancelHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>Cancel is pressed while the object is selected.</summary>
    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
