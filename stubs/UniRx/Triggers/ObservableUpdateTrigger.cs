// Stand-in for UniRx's ObservableUpdateTrigger (UniRx is not on NuGet): a component whose Update message is a stream.
using System;

namespace UniRx.Triggers
{
    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        private Subject<Unit> update;

        private void Update() { update?.OnNext(Unit.Default); }

        public IObservable<Unit> UpdateAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<Unit>();
            return update ?? (update = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy() { update?.OnCompleted(); }
    }
}
