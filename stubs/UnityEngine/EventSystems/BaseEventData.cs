// Stand-in for UnityEngine.EventSystems.BaseEventData (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The data an event carries to its handlers; a handler may mark it used.</summary>
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }

        public GameObject selectedObject
        {
            get { return eventSystem == null ? null : eventSystem.currentSelectedGameObject; }
            set { if (eventSystem != null) eventSystem.SetSelectedGameObject(value, this); }
        }
    }
}
