// Stand-in for UniRx's ObservableBeginDragTrigger (UniRx is not on NuGet): a component whose event-system OnBeginDrag (a drag starting on it) is a stream.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservableBeginDragTrigger : ObservableTriggerBase, IBeginDragHandler
    {
        private Subject<PointerEventData> onBeginDrag;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { onBeginDrag?.OnNext(eventData); }

        public IObservable<PointerEventData> OnBeginDragAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<PointerEventData>();
            return onBeginDrag ?? (onBeginDrag = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy() { onBeginDrag?.OnCompleted(); }
    }
}
