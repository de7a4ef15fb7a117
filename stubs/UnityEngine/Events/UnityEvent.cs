// Stand-in for UnityEngine.Events.UnityEvent (the Unity engine is not available here).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var call in GetCalls()) ((UnityAction)call)();
        }
    }
}
