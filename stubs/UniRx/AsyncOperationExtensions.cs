// Stand-in for UniRx's AsyncOperationExtensions (UniRx is not on NuGet): an engine AsyncOperation as a stream of itself once done.
using System;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class AsyncOperationExtensions
    {
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
        {
            return AsAsyncOperationObservable(asyncOperation);
        }

        /// <summary>
        /// The operation when it is done (checked at once, then each frame's Update), then the end.
        /// A null operation (as Unity returns for a scene it cannot unload) is sent as null at once.
        /// </summary>
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
        {
            return RxObservable.Create<T>(observer =>
            {
                if (asyncOperation == null || asyncOperation.isDone)
                {
                    observer.OnNext(asyncOperation);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                IDisposable registration = null;
                registration = MainThreadDispatcher.Instance.OnUpdate(() =>
                {
                    if (!asyncOperation.isDone) return;
                    registration.Dispose();
                    observer.OnNext(asyncOperation);
                    observer.OnCompleted();
                });
                return registration;
            });
        }
    }
}
