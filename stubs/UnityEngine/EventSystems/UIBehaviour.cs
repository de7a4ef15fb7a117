// Stand-in for UnityEngine.EventSystems.UIBehaviour (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components: Unity's messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>True while the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }

        public bool IsDestroyed() { return this == null; }
    }
}
