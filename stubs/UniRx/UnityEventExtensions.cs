// Stand-in for UniRx's UnityEventExtensions (UniRx is not on NuGet): a UnityEvent as a stream, listening while subscribed.
using System;
using UnityEngine.Events;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return RxObservable.Create<Unit>(observer =>
            {
                UnityAction listener = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return RxObservable.Create<T>(observer =>
            {
                UnityAction<T> listener = value => observer.OnNext(value);
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });
        }
    }
}
