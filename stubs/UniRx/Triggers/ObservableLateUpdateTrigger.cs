// Stand-in for UniRx's ObservableLateUpdateTrigger (UniRx is not on NuGet): a component whose LateUpdate message is a stream.
using System;

namespace UniRx.Triggers
{
    public class ObservableLateUpdateTrigger : ObservableTriggerBase
    {
        private Subject<Unit> lateUpdate;

        private void LateUpdate() { lateUpdate?.OnNext(Unit.Default); }

        public IObservable<Unit> LateUpdateAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<Unit>();
            return lateUpdate ?? (lateUpdate = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy() { lateUpdate?.OnCompleted(); }
    }
}
