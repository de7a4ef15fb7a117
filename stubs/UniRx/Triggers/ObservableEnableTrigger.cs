// Stand-in for UniRx's ObservableEnableTrigger (UniRx is not on NuGet): a component whose OnEnable and OnDisable messages are streams.
using System;

namespace UniRx.Triggers
{
    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        private Subject<Unit> onEnable;
        private Subject<Unit> onDisable;

        private void OnEnable() { onEnable?.OnNext(Unit.Default); }

        private void OnDisable() { onDisable?.OnNext(Unit.Default); }

        public IObservable<Unit> OnEnableAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<Unit>();
            return onEnable ?? (onEnable = new Subject<Unit>());
        }

        public IObservable<Unit> OnDisableAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<Unit>();
            return onDisable ?? (onDisable = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            onEnable?.OnCompleted();
            onDisable?.OnCompleted();
        }
    }
}
