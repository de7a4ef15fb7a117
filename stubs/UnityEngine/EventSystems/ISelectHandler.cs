// Stand-in for UnityEngine.EventSystems.ISelectHandler (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The object becomes the selected object.</summary>
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
