// Stand-in for DOTween's DOTween class (DOTween is not available here): creates generic tweens and sequences, holds the defaults, and controls tweens by target or id.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static readonly string Version = "1.2.0 (engine stand-in)";

        public static bool useSafeMode = true;
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        /// <summary>Scales the time of every tween.</summary>
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod = 0f;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool defaultTimeScaleIndependent = false;
        public static UpdateType defaultUpdateType = UpdateType.Normal;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatPlugin(false), null);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make<int, int, NoOptions>(getter, setter, endValue, duration, new IntPlugin(), null);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, new Vector2Plugin(AxisConstraint.None, false), null);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, new Vector3Plugin(AxisConstraint.None, false), null);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make<Color, Color, ColorOptions>(getter, setter, endValue, duration, new ColorPlugin(false), null);
        }

        /// <summary>Tweens only the alpha of a colour, read and written through the getter and setter.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = Make<Color, Color, ColorOptions>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true), null);
            t.plugOptions.alphaOnly = true;
            return t;
        }

        /// <summary>Kills the tweens with this target or id; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Snapshot())
            {
                if (!t.active) continue;
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                if (t.isComplete || t.EffectiveLoops < 0) continue;
                t.DoComplete(withCallbacks);
                count++;
            }
            return count;
        }

        public static int CompleteAll(bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Snapshot())
            {
                if (!t.active || t.isComplete || t.EffectiveLoops < 0) continue;
                t.DoComplete(withCallbacks);
                count++;
            }
            return count;
        }

        public static int Pause(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                if (!t.isPlaying) continue;
                t.DoPause();
                count++;
            }
            return count;
        }

        public static int Play(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                if (t.isPlaying || t.isComplete) continue;
                t.DoPlay();
                count++;
            }
            return count;
        }

        public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1f)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                t.DoRestart(includeDelay, changeDelayTo);
                count++;
            }
            return count;
        }

        /// <summary>True if a live tween has this target or id (and, if asked, is playing).</summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in Matching(targetOrId))
            {
                if (!alsoCheckIfIsPlaying || t.isPlaying) return true;
            }
            return false;
        }

        public static int TotalPlayingTweens()
        {
            int count = 0;
            foreach (Tween t in TweenManager.Snapshot())
            {
                if (t.active && t.isPlaying) count++;
            }
            return count;
        }

        public static int TotalActiveTweens()
        {
            int count = 0;
            foreach (Tween t in TweenManager.Snapshot())
            {
                if (t.active) count++;
            }
            return count;
        }

        /// <summary>Drops every tween without callbacks (a fresh start, as between tests).</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored in this stub, so true only drops the tweens. In
            // DOTween, true also destroys DOTween's own GameObject and resets its initialization
            // and default settings.
            TweenManager.Clear();
        }

        /// <summary>Advances the tweens set to UpdateType.Manual.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            TweenManager.Update(UpdateType.Manual, deltaTime, unscaledDeltaTime);
        }

        internal static TweenerCore<T1, T2, TPlugOptions> Make<T1, T2, TPlugOptions>(
            DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin, object target)
            where TPlugOptions : struct, IPlugOptions
        {
            var t = new TweenerCore<T1, T2, TPlugOptions>(getter, setter, endValue, duration, plugin);
            t.target = target;
            TweenManager.Add(t);
            return t;
        }

        private static List<Tween> Matching(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId == null) return found;
            foreach (Tween t in TweenManager.Snapshot())
            {
                if (!t.active) continue;
                if (Same(t.target, targetOrId) || Same(t.id, targetOrId)
                    || (t.stringId != null && targetOrId is string s && t.stringId == s)
                    || (targetOrId is int i && t.intId == i && i != -999))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        private static bool Same(object a, object b)
        {
            if (a == null) return false;
            return ReferenceEquals(a, b) || a.Equals(b);
        }
    }
}
