// Stand-in for UniRx's Observable, the engine part (UniRx is not on NuGet): streams on the engine's frames, coroutines and objects.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>0, 1, 2... on each Update from the next frame on.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return EveryFrame(FrameCountType.Update);
        }

        /// <summary>0, 1, 2... on each LateUpdate from the next frame on.</summary>
        public static IObservable<long> EveryLateUpdate()
        {
            return EveryFrame(FrameCountType.EndOfFrame);
        }

        private static IObservable<long> EveryFrame(FrameCountType frameCountType)
        {
            return RxObservable.Create<long>(observer =>
            {
                long count = 0;
                return MainThreadDispatcher.Instance.OnFrame(frameCountType, () => observer.OnNext(count++));
            });
        }

        /// <summary>0, 1, 2... once every intervalFrameCount frames.</summary>
        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (intervalFrameCount < 1) intervalFrameCount = 1;
            return RxObservable.Create<long>(observer =>
            {
                long count = 0;
                int frames = 0;
                return MainThreadDispatcher.Instance.OnFrame(frameCountType, () =>
                {
                    if (++frames < intervalFrameCount) return;
                    frames = 0;
                    observer.OnNext(count++);
                });
            });
        }

        /// <summary>One value (0) after dueTimeFrameCount frames (at least one), then the end.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return RxObservable.Create<long>(observer =>
            {
                int frames = 0;
                IDisposable registration = null;
                registration = MainThreadDispatcher.Instance.OnFrame(frameCountType, () =>
                {
                    if (++frames < dueTimeFrameCount) return;
                    registration.Dispose();
                    observer.OnNext(0L);
                    observer.OnCompleted();
                });
                return registration;
            });
        }

        /// <summary>One Unit on the next frame, then the end.</summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return RxObservable.Select(TimerFrame(1, frameCountType), _ => Unit.Default);
        }

        /// <summary>Each value and the end frameCount frames later (an error at once).</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            if (frameCount < 0) throw new ArgumentOutOfRangeException(nameof(frameCount));
            return RxObservable.Create<T>(observer =>
            {
                // Each entry: the frame it is due, whether it is the end, the value.
                var queue = new Queue<KeyValuePair<int, KeyValuePair<bool, T>>>();
                int frames = 0;
                var registration = MainThreadDispatcher.Instance.OnFrame(frameCountType, () =>
                {
                    frames++;
                    while (queue.Count > 0 && queue.Peek().Key <= frames)
                    {
                        var item = queue.Dequeue().Value;
                        if (item.Key) { observer.OnCompleted(); return; }
                        observer.OnNext(item.Value);
                    }
                });
                var subscription = System.ObservableExtensions.Subscribe(source,
                    value => queue.Enqueue(new KeyValuePair<int, KeyValuePair<bool, T>>(frames + Math.Max(1, frameCount), new KeyValuePair<bool, T>(false, value))),
                    observer.OnError,
                    () => queue.Enqueue(new KeyValuePair<int, KeyValuePair<bool, T>>(frames + Math.Max(1, frameCount), new KeyValuePair<bool, T>(true, default(T)))));
                return new CompositeDisposable(subscription, registration);
            });
        }

        /// <summary>Runs the coroutine on the MainThreadDispatcher; it sends to the observer it is given. Disposing stops it.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return RxObservable.Create<T>(observer =>
            {
                var dispatcher = MainThreadDispatcher.Instance;
                var running = dispatcher.Run(coroutine(observer));
                return Disposable.Create(() => dispatcher.Stop(running));
            });
        }

        /// <summary>Subscribes now; a coroutine that yields the result waits until the source ends.</summary>
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
        {
            return new ObservableYieldInstruction<T>(source, true);
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError)
        {
            return new ObservableYieldInstruction<T>(source, throwOnError);
        }

        /// <summary>Subscribes to the source again each time it ends, while the target lives; ends when it is destroyed.</summary>
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return TakeUntilDestroy(RepeatWhileAlive(source, target), target);
        }

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return RepeatUntilDestroy(source, target == null ? null : target.gameObject);
        }

        private static IObservable<T> RepeatWhileAlive<T>(IObservable<T> source, GameObject target)
        {
            return RxObservable.Create<T>(observer =>
            {
                var current = new System.Reactive.Disposables.SerialDisposable();
                bool stopped = false;
                Action subscribeNext = null;
                subscribeNext = () =>
                {
                    if (stopped) return;
                    if (target == null)
                    {
                        observer.OnCompleted();
                        return;
                    }
                    bool subscribing = true;
                    bool endedWhileSubscribing = false;
                    var single = new System.Reactive.Disposables.SingleAssignmentDisposable();
                    current.Disposable = single;
                    single.Disposable = System.ObservableExtensions.Subscribe(source,
                        observer.OnNext,
                        observer.OnError,
                        () =>
                        {
                            if (subscribing) endedWhileSubscribing = true;
                            else subscribeNext();
                        });
                    subscribing = false;
                    // A source that ends as soon as it is subscribed is tried again on the next frame, not in a loop.
                    if (endedWhileSubscribing) current.Disposable = MainThreadDispatcher.Instance.OnNextUpdate(subscribeNext);
                };
                subscribeNext();
                return Disposable.Create(() =>
                {
                    stopped = true;
                    current.Dispose();
                });
            });
        }

        /// <summary>The source until the target is destroyed.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return RxObservable.TakeUntil(source, target.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return RxObservable.TakeUntil(source, target.OnDestroyAsObservable());
        }

        /// <summary>The source until the target's GameObject is disabled (or destroyed).</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return RxObservable.TakeUntil(source, target.OnDisableAsObservable());
        }
    }
}
