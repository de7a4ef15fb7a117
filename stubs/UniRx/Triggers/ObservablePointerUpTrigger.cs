// Stand-in for UniRx's ObservablePointerUpTrigger (UniRx is not on NuGet): a component whose event-system OnPointerUp (a pointer released on it) is a stream.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        private Subject<PointerEventData> onPointerUp;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { onPointerUp?.OnNext(eventData); }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<PointerEventData>();
            return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy() { onPointerUp?.OnCompleted(); }
    }
}
