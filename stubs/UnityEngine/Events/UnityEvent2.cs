// Stand-in for UnityEngine.Events.UnityEvent<T0, T1> (the Unity engine is not available here).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in GetCalls()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
