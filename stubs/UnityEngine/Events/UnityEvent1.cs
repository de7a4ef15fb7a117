// Stand-in for UnityEngine.Events.UnityEvent<T0> (the Unity engine is not available here).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in GetCalls()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
