// Stand-in for UniRx's ObservableDestroyTrigger (UniRx is not on NuGet): a component whose OnDestroy is a stream and disposes what AddTo gave it.
using System;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        private Subject<Unit> onDestroy;
        private CompositeDisposable disposablesOnDestroy;
        private IDisposable awakeWatcher;

        /// <summary>One Unit when the GameObject is destroyed, then the end (at once if it already is).</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Return(Unit.Default);
            WatchUntilAwoken();
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        internal void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (IsDestroyCalled || this == null)
            {
                disposable.Dispose();
                return;
            }
            WatchUntilAwoken();
            (disposablesOnDestroy ?? (disposablesOnDestroy = new CompositeDisposable())).Add(disposable);
        }

        /// <summary>
        /// The engine sends OnDestroy only to a component that was woken (its GameObject active at
        /// some time), so until then each frame checks whether the GameObject was destroyed.
        /// </summary>
        private void WatchUntilAwoken()
        {
            if (IsAwoken || awakeWatcher != null) return;
            awakeWatcher = MainThreadDispatcher.Instance.OnLateUpdate(() =>
            {
                if (this == null)
                {
                    ForceRaiseOnDestroy();
                }
                else if (IsAwoken)
                {
                    awakeWatcher.Dispose();
                    awakeWatcher = null;
                }
            });
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            awakeWatcher?.Dispose();
            awakeWatcher = null;
            disposablesOnDestroy?.Dispose();
            if (onDestroy == null) return;
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }
    }
}
