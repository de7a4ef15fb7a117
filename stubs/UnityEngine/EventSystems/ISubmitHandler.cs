// Stand-in for UnityEngine.EventSystems.ISubmitHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>Submit is pressed while the object is selected.</summary>
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
