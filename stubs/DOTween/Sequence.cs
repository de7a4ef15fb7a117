// Stand-in for DOTween's Sequence (DOTween is not available here): tweens and callbacks placed on one timeline that plays as a tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        // Kept ordered by start time (stable), so earlier tweens are applied first when going forward.
        internal readonly List<SequenceItem> items = new List<SequenceItem>();
        internal float lastInsertTime;
        private float lastSequenceTime;
        private bool internalsMuted;

        internal Sequence() : base(true)
        {
        }

        internal void DoInsert(float at, Tween t)
        {
            if (!CanChange("add a tween to")) return;
            if (t == null || !t.active)
            {
                Debug.LogWarning("DOTween: a null or killed tween cannot be added to a Sequence.");
                return;
            }
            if (t.IsNested || t == this || Holds(t))
            {
                Debug.LogWarning("DOTween: a tween that is already in a Sequence cannot be added again.");
                return;
            }
            if (at < 0f) at = 0f;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = false;
            // The nested tween plays from its own beginning when the sequence reaches it.
            t.elapsed = 0f;
            t.isComplete = false;
            t.completedLoops = 0;
            t.currentLoop = 0;
            Place(new SequenceItem(at, t));
            lastInsertTime = at;
            duration = Math.Max(duration, at + t.NestedDuration);
        }

        internal void DoAppend(Tween t) { DoInsert(duration, t); }

        internal void DoJoin(Tween t) { DoInsert(lastInsertTime, t); }

        internal void DoPrepend(Tween t)
        {
            if (!CanChange("prepend to") || t == null || !t.active || t.IsNested || t == this) return;
            float shift = t.NestedDuration;
            Shift(shift);
            duration += shift;
            DoInsert(0f, t);
        }

        internal void DoAppendInterval(float interval)
        {
            if (!CanChange("add an interval to")) return;
            // Nothing here moves the point that DoJoin inserts at, so a later Join lines up with
            // the last tween added, unlike DOTween, where appending an interval moves that point
            // to where the interval begins.
            duration += Math.Max(0f, interval);
        }

        internal void DoPrependInterval(float interval)
        {
            if (!CanChange("add an interval to")) return;
            interval = Math.Max(0f, interval);
            // Shift also pushes the Join point later by the interval, so a following Join lands
            // where the last tween now starts, whereas DOTween sets that point to 0, the start of
            // the prepended interval.
            Shift(interval);
            duration += interval;
        }

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            if (!CanChange("add a callback to") || callback == null) return;
            if (at < 0f) at = 0f;
            // The Join point is left alone for a callback in this stub, while in DOTween inserting
            // a callback makes its position the point that a following Join uses.
            Place(new SequenceItem(at, callback));
            duration = Math.Max(duration, at);
        }

        internal override void Startup()
        {
        }

        internal override void Render(int loopIndex, float loopPosition, bool backwards)
        {
            bool reversed = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            float time = SequenceTime(loopPosition, reversed);
            Apply(time, reversed);
            if (backwards && active)
            {
                // Callbacks the sequence has moved back over may fire again.
                foreach (var item in items)
                {
                    if (item.callback == null) continue;
                    if (reversed ? time > item.start : time <= 0f || time < item.start) item.fired = false;
                }
            }
        }

        internal override void OnLoopsCrossed(int fromLoop, int toLoop)
        {
            // Play out the rest of the loop being left, then set up the next one.
            bool wasReversed = loopType == LoopType.Yoyo && fromLoop % 2 == 1;
            Apply(wasReversed ? 0f : duration, wasReversed);
            if (!active) return;
            foreach (var item in items) item.fired = false;
            if (loopType == LoopType.Yoyo) return;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t == null || t.failed || !t.active) continue;
                if (t.startupDone && t.elapsed > 0f) t.GotoElapsed(0f);
                if (!active) return;
            }
            lastSequenceTime = 0f;
        }

        internal override void SetMuted(bool value)
        {
            muted = value;
            MuteInternals(value);
        }

        internal override void MuteInternals(bool value)
        {
            internalsMuted = value;
            foreach (var item in items) item.tween?.SetMuted(value);
        }

        internal override void KillNested()
        {
            foreach (var item in items)
            {
                Tween t = item.tween;
                if (t == null || !t.active) continue;
                t.active = false;
                t.isPlaying = false;
                t.KillNested();
            }
        }

        private float SequenceTime(float loopPosition, bool reversed)
        {
            if (duration <= 0f) return 0f;
            float t = loopPosition / duration;
            if (reversed) t = 1f - t;
            Ease ease = easeType == Ease.Unset ? Ease.Linear : easeType;
            return EaseManager.Evaluate(ease, t, easeOvershootOrAmplitude, easePeriod) * duration;
        }

        private void Apply(float time, bool reversed)
        {
            bool goingBack = time < lastSequenceTime;
            lastSequenceTime = time;
            if (!goingBack)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Step(items[i], time, reversed);
                    if (!active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Step(items[i], time, reversed);
                    if (!active) return;
                }
            }
        }

        private void Step(SequenceItem item, float time, bool reversed)
        {
            if (item.callback != null)
            {
                if (item.fired) return;
                bool reached = reversed ? time <= item.start : time >= item.start;
                if (!reached) return;
                item.fired = true;
                if (internalsMuted || muted) return;
                try
                {
                    item.callback();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
                return;
            }

            Tween t = item.tween;
            if (t.failed || !t.active) return;
            float local = time - item.start;
            if (local < 0f)
            {
                // Not reached yet, or moved back before it: put it back at its start.
                if (t.startupDone && t.elapsed > 0f) t.GotoElapsed(0f);
                return;
            }
            float full = t.NestedDuration;
            if (local > full) local = full;
            if (t.startupDone && local == t.elapsed) return;
            t.GotoElapsed(local);
        }

        private bool CanChange(string what)
        {
            if (!active)
            {
                Debug.LogWarning("DOTween: cannot " + what + " a killed Sequence.");
                return false;
            }
            if (startupDone || IsNested)
            {
                Debug.LogWarning("DOTween: cannot " + what + " a Sequence that has started or is nested.");
                return false;
            }
            return true;
        }

        private bool Holds(Tween t)
        {
            foreach (var item in items)
            {
                if (item.tween == null) continue;
                if (item.tween == t) return true;
                if (item.tween is Sequence s && s.Holds(t)) return true;
            }
            return t is Sequence other && other.Holds(this);
        }

        private void Place(SequenceItem item)
        {
            int index = items.Count;
            while (index > 0 && items[index - 1].start > item.start) index--;
            items.Insert(index, item);
        }

        private void Shift(float by)
        {
            foreach (var item in items) item.start += by;
            lastInsertTime += by;
        }
    }
}
