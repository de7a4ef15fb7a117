// Stand-in for UniRx's ObservablePointerDownTrigger (UniRx is not on NuGet): a component whose event-system OnPointerDown (a pointer pressed on it) is a stream.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        private Subject<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { onPointerDown?.OnNext(eventData); }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<PointerEventData>();
            return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy() { onPointerDown?.OnCompleted(); }
    }
}
