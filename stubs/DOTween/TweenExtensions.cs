// Stand-in for DOTween's TweenExtensions (DOTween is not available here): controlling and querying a tween once made (Kill, Complete, Pause, Play, Restart, WaitForCompletion...).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Sends the tween to its end, firing OnComplete (not a sequence's inner callbacks), and kills it if it auto-kills.</summary>
        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null) return;
            t.DoComplete(withCallbacks);
        }

        /// <summary>Kills the tween; with <paramref name="complete"/> it is sent to its end first.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            t.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null) return t;
            t.DoPause();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null) return t;
            t.DoPlay();
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t == null) return;
            if (t.isPlaying) t.DoPause();
            else t.DoPlay();
        }

        /// <summary>Rewinds the tween to its start (values included) and plays it again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null) return;
            t.DoRestart(includeDelay, changeDelayTo);
        }

        /// <summary>Rewinds the tween to its start (values included) and pauses it.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null) return;
            t.DoRewind(includeDelay);
        }

        /// <summary>Sends the tween to <paramref name="to"/> seconds (delay excluded, loops included).</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null) return;
            t.GotoPosition(to, andPlay);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            if (t == null || !t.active) return false;
            return t.IsNested ? t.sequenceParent.IsPlaying() : t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        public static bool IsInitialized(this Tween t)
        {
            return t != null && t.active && t.startupDone;
        }

        /// <summary>The length of one loop, or of all loops (infinite for endless loops), without the delay.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            if (!includeLoops) return t.duration;
            int loops = t.EffectiveLoops;
            return loops < 0 ? float.PositiveInfinity : t.duration * loops;
        }

        /// <summary>The time played, delay excluded: in all loops, or in the current one.</summary>
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            float played = Math.Max(0f, t.elapsed - t.delay);
            if (includeLoops) return played;
            if (t.isComplete) return t.duration;
            return t.duration > 0f ? played - t.currentLoop * t.duration : 0f;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            float total = t.Duration(includeLoops);
            if (float.IsInfinity(total)) total = t.duration;
            if (total <= 0f) return t.isComplete ? 1f : 0f;
            return Math.Clamp(t.Elapsed(includeLoops) / total, 0f, 1f);
        }

        public static float ElapsedDelay(this Tween t)
        {
            return t == null ? 0f : Math.Min(t.elapsed, t.delay);
        }

        public static int CompletedLoops(this Tween t)
        {
            return t == null ? 0 : t.completedLoops;
        }

        public static float Delay(this Tween t)
        {
            return t == null ? 0f : t.delay;
        }

        public static int Loops(this Tween t)
        {
            return t == null ? 0 : t.loops;
        }

        /// <summary>A yield instruction that keeps a coroutine waiting until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForCompletionInstruction(t);
        }

        /// <summary>A yield instruction that keeps a coroutine waiting until the tween is killed.</summary>
        public static CustomYieldInstruction WaitForKill(this Tween t)
        {
            return new WaitForKillInstruction(t);
        }
    }
}
