// Stand-in for UniRx's Scheduler.MainThread (UniRx is not on NuGet): a System.Reactive scheduler on the engine's frames and virtual time.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Work runs in the MainThreadDispatcher's Update on the first frame whose Time.time has reached
    /// its due time, never on the frame it was scheduled (as a coroutine waiting WaitForSeconds).
    /// </summary>
    internal sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        /// <summary>Time.time is a float summed frame by frame; due times within this are reached.</summary>
        internal const float Tolerance = 1e-4f;

        internal static readonly MainThreadScheduler Instance = new MainThreadScheduler();

        private static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        private MainThreadScheduler() { }

        public DateTimeOffset Now { get { return epoch + TimeSpan.FromSeconds(Time.time); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            float due = Time.time + (float)Math.Max(0.0, dueTime.TotalSeconds);
            var work = new CompositeDisposable();
            IDisposable registration = null;
            registration = MainThreadDispatcher.Instance.OnUpdate(() =>
            {
                if (Time.time + Tolerance < due) return;
                registration.Dispose();
                if (work.IsDisposed) return;
                work.Add(action(this, state));
            });
            work.Add(registration);
            return work;
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            // As a coroutine looping on WaitForSeconds(period): each wait starts on the frame the last one ended.
            float seconds = (float)Math.Max(0.0, period.TotalSeconds);
            float next = Time.time + seconds;
            var current = state;
            return MainThreadDispatcher.Instance.OnUpdate(() =>
            {
                if (Time.time + Tolerance < next) return;
                next = Time.time + seconds;
                current = action(current);
            });
        }

        public IStopwatch StartStopwatch() { return new VirtualStopwatch(); }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider)) return this;
            return null;
        }
    }
}
