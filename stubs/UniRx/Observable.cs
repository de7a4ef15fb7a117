// Stand-in for UniRx's Observable, the factories (UniRx is not on NuGet): forwards to System.Reactive, its timers on the engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return RxObservable.Create(subscribe);
        }

        public static IObservable<T> Empty<T>() { return RxObservable.Empty<T>(); }

        public static IObservable<T> Return<T>(T value) { return RxObservable.Return(value); }

        public static IObservable<T> Throw<T>(Exception error) { return RxObservable.Throw<T>(error); }

        public static IObservable<Unit> ReturnUnit() { return RxObservable.Return(Unit.Default); }

        /// <summary>One value (0) after dueTime of the engine's virtual time, then the end.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return RxObservable.Timer(dueTime, MainThreadScheduler.Instance);
        }

        /// <summary>0, 1, 2... each period of the engine's virtual time.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return RxObservable.Interval(period, MainThreadScheduler.Instance);
        }

        /// <summary>When every source has ended, their last values in the sources' order, then the end.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return WhenAllCore(sources);
        }

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
        {
            return WhenAllCore(sources.ToArray());
        }

        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return RxObservable.Select(WhenAllCore(sources), _ => Unit.Default);
        }

        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources)
        {
            return RxObservable.Select(WhenAllCore(sources.ToArray()), _ => Unit.Default);
        }

        private static IObservable<T[]> WhenAllCore<T>(IObservable<T>[] sources)
        {
            return RxObservable.Create<T[]>(observer =>
            {
                if (sources.Length == 0)
                {
                    observer.OnNext(new T[0]);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var values = new T[sources.Length];
                int remaining = sources.Length;
                bool finished = false;
                var subscriptions = new CompositeDisposable();
                for (int i = 0; i < sources.Length && !finished; i++)
                {
                    int index = i;
                    subscriptions.Add(System.ObservableExtensions.Subscribe(sources[i],
                        value => values[index] = value,
                        error =>
                        {
                            if (finished) return;
                            finished = true;
                            observer.OnError(error);
                        },
                        () =>
                        {
                            if (finished || --remaining > 0) return;
                            finished = true;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return subscriptions;
            });
        }

        public static IObservable<TResult> Zip<T1, T2, T3, T4, TResult>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TResult> resultSelector)
        {
            return RxObservable.Zip(source1, source2, source3, source4, resultSelector);
        }
    }
}
