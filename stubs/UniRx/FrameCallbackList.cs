// Part of the UniRx stand-in (UniRx is not on NuGet): the callbacks one engine moment (Update, LateUpdate...) runs each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal sealed class FrameCallbackList
    {
        private sealed class Entry : IDisposable
        {
            internal Action Action;
            internal int Frame;
            internal bool Removed;

            public void Dispose() { Removed = true; Action = null; }
        }

        private readonly List<Entry> entries = new List<Entry>();
        private bool running;

        /// <summary>Adds a callback; it first runs on the next frame, never on the frame it was added.</summary>
        internal IDisposable Add(Action action)
        {
            var entry = new Entry { Action = action, Frame = Time.frameCount };
            entries.Add(entry);
            return entry;
        }

        internal int Count { get { return entries.Count; } }

        internal void Run()
        {
            if (running) return;
            running = true;
            try
            {
                int frame = Time.frameCount;
                int count = entries.Count;
                for (int i = 0; i < count; i++)
                {
                    var entry = entries[i];
                    if (entry.Removed || entry.Frame >= frame) continue;
                    try { entry.Action(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                entries.RemoveAll(e => e.Removed);
            }
            finally { running = false; }
        }

        internal void Clear()
        {
            foreach (var entry in entries) entry.Dispose();
            entries.Clear();
        }
    }
}
