// Part of the UniRx stand-in (UniRx is not on NuGet): a System.Reactive stopwatch on the engine's virtual Time.time.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    internal sealed class VirtualStopwatch : IStopwatch
    {
        private readonly float start = Time.time;

        // Reads the same tolerance as the scheduler, so an item the scheduler finds due is due here too.
        public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(Math.Max(0f, Time.time - start + MainThreadScheduler.Tolerance)); } }
    }
}
