// Stand-in for UniRx's ObservableTriggerBase (UniRx is not on NuGet): a trigger component's streams end when it is destroyed.
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        private bool awoken;
        private bool destroyCalled;

        /// <summary>True once the engine has woken the trigger (its GameObject has been active), so OnDestroy will come.</summary>
        internal bool IsAwoken { get { return awoken; } }

        internal bool IsDestroyCalled { get { return destroyCalled; } }

        private void Awake() { awoken = true; }

        private void OnDestroy() { ForceRaiseOnDestroy(); }

        /// <summary>Ends the streams; called by OnDestroy, or by a watcher for a trigger destroyed without being woken.</summary>
        internal void ForceRaiseOnDestroy()
        {
            if (destroyCalled) return;
            destroyCalled = true;
            RaiseOnCompletedOnDestroy();
        }

        protected abstract void RaiseOnCompletedOnDestroy();
    }
}
