// Stand-in for UniRx's ObservableFixedUpdateTrigger (UniRx is not on NuGet): a component whose FixedUpdate message is a stream.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Raised by the engine's FixedUpdate message; while the engine sends none, by the fixed steps
    /// (Time.fixedDeltaTime) that fit in each frame's Time.deltaTime, counted in Update.
    /// </summary>
    public class ObservableFixedUpdateTrigger : ObservableTriggerBase
    {
        private Subject<Unit> fixedUpdate;
        private bool engineSendsFixedUpdate;
        private float accumulator;

        private void FixedUpdate()
        {
            engineSendsFixedUpdate = true;
            fixedUpdate?.OnNext(Unit.Default);
        }

        private void Update()
        {
            if (engineSendsFixedUpdate) return;
            float step = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
            accumulator += Time.deltaTime;
            int steps = 0;
            while (accumulator >= step && steps < 8)
            {
                accumulator -= step;
                steps++;
                fixedUpdate?.OnNext(Unit.Default);
            }
        }

        public IObservable<Unit> FixedUpdateAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<Unit>();
            return fixedUpdate ?? (fixedUpdate = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy() { fixedUpdate?.OnCompleted(); }
    }
}
