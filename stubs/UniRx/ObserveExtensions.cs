// Stand-in for UniRx's ObserveExtensions (UniRx is not on NuGet): ObserveEveryValueChanged, a value read each frame and sent when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        /// <summary>
        /// The current value at once, then each new value, read once a frame at the given moment.
        /// Ends when the source is destroyed (a UnityEngine.Object) or collected (held weakly
        /// otherwise). fastDestroyCheck is accepted; the check is made every frame anyway.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false)
            where TSource : class
        {
            // The closures below hold a UnityEngine.Object strongly and anything else only weakly.
            var unityObject = source as UnityEngine.Object;
            bool isUnityObject = !ReferenceEquals(unityObject, null);
            var weak = isUnityObject ? null : new WeakReference(source);
            return RxObservable.Create<TProperty>(observer =>
            {
                TSource target = isUnityObject ? (unityObject == null ? null : unityObject as TSource) : weak.Target as TSource;
                if (target == null)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                TProperty current;
                try { current = propertySelector(target); }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return Disposable.Empty;
                }
                observer.OnNext(current);
                IDisposable registration = null;
                registration = MainThreadDispatcher.Instance.OnFrame(frameCountType, () =>
                {
                    var alive = isUnityObject ? (unityObject == null ? null : unityObject as TSource) : weak.Target as TSource;
                    if (alive == null)
                    {
                        registration.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    TProperty next;
                    try { next = propertySelector(alive); }
                    catch (Exception e)
                    {
                        registration.Dispose();
                        observer.OnError(e);
                        return;
                    }
                    if (EqualityComparer<TProperty>.Default.Equals(current, next)) return;
                    current = next;
                    observer.OnNext(next);
                });
                return registration;
            });
        }
    }
}
