// Stand-in for UnityEngine.Events.UnityEventBase (the Unity engine is not available here): the
// listeners added in code; no persistent (inspector) listeners exist here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private readonly List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>A copy of the listeners, so a listener added or removed while invoking takes effect next time.</summary>
        protected Delegate[] GetCalls() { return calls.ToArray(); }

        /// <summary>Removes the listeners added in code.</summary>
        public void RemoveAllListeners() { calls.Clear(); }

        /// <summary>The listeners set in the inspector: none here.</summary>
        public int GetPersistentEventCount() { return 0; }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }
}
