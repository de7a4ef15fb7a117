// Stand-in for UniRx's ObservablePointerExitTrigger (UniRx is not on NuGet): a component whose event-system OnPointerExit (a pointer leaving it) is a stream.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerExitTrigger : ObservableTriggerBase, IPointerExitHandler
    {
        private Subject<PointerEventData> onPointerExit;

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) { onPointerExit?.OnNext(eventData); }

        public IObservable<PointerEventData> OnPointerExitAsObservable()
        {
            if (IsDestroyCalled || this == null) return Observable.Empty<PointerEventData>();
            return onPointerExit ?? (onPointerExit = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy() { onPointerExit?.OnCompleted(); }
    }
}
