// Stand-in for UniRx's ObservableTriggerExtensions (UniRx is not on NuGet): an object's messages as streams, through a trigger component added on first use.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        internal static T GetOrAddTrigger<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null) trigger = gameObject.AddComponent<T>();
            return trigger;
        }

        private static bool IsGone(Component component) { return component == null || component.gameObject == null; }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> LateUpdateAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableLateUpdateTrigger>(component.gameObject).LateUpdateAsObservable();
        }

        public static IObservable<Unit> FixedUpdateAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableFixedUpdateTrigger>(component.gameObject).FixedUpdateAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Return(Unit.Default);
            return GetOrAddTrigger<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddTrigger<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<Unit>();
            return GetOrAddTrigger<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<PointerEventData>();
            return GetOrAddTrigger<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<PointerEventData>();
            return GetOrAddTrigger<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<PointerEventData>();
            return GetOrAddTrigger<ObservablePointerExitTrigger>(component.gameObject).OnPointerExitAsObservable();
        }

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component component)
        {
            if (IsGone(component)) return Observable.Empty<PointerEventData>();
            return GetOrAddTrigger<ObservableBeginDragTrigger>(component.gameObject).OnBeginDragAsObservable();
        }
    }
}
