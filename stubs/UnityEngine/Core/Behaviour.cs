// Stand-in for UnityEngine.Behaviour (the Unity engine is not available here): enabled with
// OnEnable/OnDisable, and the Start queue.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool enableCalled;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject == null || !awoken || !gameObject.activeInHierarchy) return;
                if (value) CallEnable(); else CallDisable();
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }

        internal override void Wake()
        {
            base.Wake();
            if (isEnabled && !destroyed && gameObject.activeInHierarchy) CallEnable();
        }

        internal void CallEnable()
        {
            if (enableCalled) return;
            enableCalled = true;
            EngineLoop.Register(this);
            Messages.Send(this, "OnEnable");
        }

        internal void CallDisable()
        {
            if (!enableCalled) return;
            enableCalled = false;
            Messages.Send(this, "OnDisable");
        }
    }
}
