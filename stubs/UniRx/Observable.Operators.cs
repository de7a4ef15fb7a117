// Stand-in for UniRx's Observable, the operators (UniRx is not on NuGet): forwards to System.Reactive, adding what it lacks.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return RxObservable.Select(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return RxObservable.SelectMany(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, IObservable<TResult> other)
        {
            return RxObservable.SelectMany(source, other);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return RxObservable.Take(source, count);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.TakeWhile(source, predicate);
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.SkipWhile(source, predicate);
        }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return RxObservable.TakeUntil(source, other);
        }

        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return RxObservable.SkipUntil(source, other);
        }

        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return RxObservable.FirstAsync(source);
        }

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.FirstAsync(source, predicate);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return RxObservable.Do(source, onNext);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return RxObservable.Do(source, onNext, onError);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return RxObservable.Do(source, onNext, onCompleted);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return RxObservable.Do(source, onNext, onError, onCompleted);
        }

        /// <summary>Calls onCancel when the subscription is disposed before the source has ended.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
        {
            return RxObservable.Create<T>(observer =>
            {
                bool ended = false;
                var subscription = System.ObservableExtensions.Subscribe(source,
                    observer.OnNext,
                    error => { ended = true; observer.OnError(error); },
                    () => { ended = true; observer.OnCompleted(); });
                return Disposable.Create(() =>
                {
                    if (!ended)
                    {
                        ended = true;
                        onCancel();
                    }
                    subscription.Dispose();
                });
            });
        }

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return RxObservable.Finally(source, finallyAction);
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return RxObservable.Catch(source, errorHandler);
        }

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.CombineLatest(left, right, selector);
        }

        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.Zip(left, right, selector);
        }

        /// <summary>When the source ends, the stream made from its last value; nothing if it sent none.</summary>
        public static IObservable<TResult> ContinueWith<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return RxObservable.SelectMany(RxObservable.TakeLast(source, 1, ImmediateScheduler.Instance), selector);
        }

        public static IObservable<TResult> ContinueWith<T, TResult>(this IObservable<T> source, IObservable<TResult> other)
        {
            return ContinueWith(source, (T _) => other);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return RxObservable.AsObservable(source);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return RxObservable.Select(source, _ => Unit.Default);
        }

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            return new ConnectableObservable<T>(RxObservable.Publish(source));
        }

        public static IObservable<T> Repeat<T>(this IObservable<T> source)
        {
            return RxObservable.Repeat(source);
        }

        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source)
        {
            return RxObservable.ToList(source);
        }

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
        {
            return RxObservable.Merge(sources, ImmediateScheduler.Instance);
        }

        /// <summary>An error (TimeoutException) if dueTime of the engine's virtual time passes between values.</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return RxObservable.Timeout(source, dueTime, MainThreadScheduler.Instance);
        }

        /// <summary>Each value (and the end) dueTime of the engine's virtual time later.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return RxObservable.Delay(source, dueTime, MainThreadScheduler.Instance);
        }

        /// <summary>A value once dueTime of the engine's virtual time has passed without another.</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return RxObservable.Throttle(source, dueTime, MainThreadScheduler.Instance);
        }
    }
}
