// Stand-in for DOTween's TweenManager (DOTween is not available here): keeps the running tweens and advances them on each engine frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent driver;

        /// <summary>The standalone tweens (sequences count, their nested tweens do not), killed ones excluded.</summary>
        internal static List<Tween> Snapshot()
        {
            return new List<Tween>(tweens);
        }

        internal static void Add(Tween t)
        {
            EnsureDriver();
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>Creates the hidden object whose Update drives the tweens.</summary>
        internal static void EnsureDriver()
        {
            if (driver != null) return;
            // The driver is DontDestroyOnLoad, so only an engine reset (or an explicit Destroy) removes
            // it: the tweens of that old world are dropped with it.
            if (!ReferenceEquals(driver, null)) Clear();
            var go = new GameObject("[DOTween]");
            driver = go.AddComponent<DOTweenComponent>();
            Object.DontDestroyOnLoad(go);
        }

        /// <summary>Advances every playing tween of <paramref name="pass"/> by the frame's time.</summary>
        internal static void Update(UpdateType pass, float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0) return;
            // Tweens made during this pass (from callbacks) start on the next one.
            Tween[] current = tweens.ToArray();
            foreach (Tween t in current)
            {
                if (!t.active || t.IsNested) continue;
                if (Pass(t.updateType) != pass) continue;
                if (t.TargetDestroyed())
                {
                    t.DoKill(false);
                    continue;
                }
                if (!CheckLink(t)) continue;
                if (!t.isPlaying) continue;
                float step = (t.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * DOTween.timeScale * t.timeScale;
                t.GotoElapsed(t.elapsed + step);
                KillIfDone(t);
            }
        }

        internal static void KillIfDone(Tween t)
        {
            if (t.active && t.isComplete && t.autoKill && !t.IsNested) t.DoKill(false);
        }

        internal static void Clear()
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.active = false;
                t.isPlaying = false;
                t.KillNested();
            }
            tweens.Clear();
        }

        private static UpdateType Pass(UpdateType type)
        {
            // The engine stand-in has no physics step: Fixed tweens run with the normal ones.
            return type == UpdateType.Fixed ? UpdateType.Normal : type;
        }

        /// <summary>Applies SetLink's behaviour; false when the tween was killed.</summary>
        private static bool CheckLink(Tween t)
        {
            if (ReferenceEquals(t.linkTarget, null)) return true;
            if (t.linkTarget == null)
            {
                t.DoKill(false);
                return false;
            }
            bool isActive = t.linkTarget.activeInHierarchy;
            if (isActive == t.linkWasActive) return true;
            t.linkWasActive = isActive;
            if (!isActive)
            {
                switch (t.linkBehaviour)
                {
                    case LinkBehaviour.KillOnDisable:
                        t.DoKill(false);
                        break;
                    case LinkBehaviour.PauseOnDisable:
                    case LinkBehaviour.PauseOnDisablePlayOnEnable:
                    case LinkBehaviour.PauseOnDisableRestartOnEnable:
                        t.DoPause();
                        break;
                    case LinkBehaviour.CompleteOnDisable:
                        t.DoComplete(false);
                        break;
                    case LinkBehaviour.CompleteAndKillOnDisable:
                        t.DoKill(true);
                        break;
                    case LinkBehaviour.RewindOnDisable:
                        t.DoRewind(true);
                        break;
                    case LinkBehaviour.RewindAndKillOnDisable:
                        t.DoRewind(true);
                        t.DoKill(false);
                        break;
                }
            }
            else
            {
                switch (t.linkBehaviour)
                {
                    case LinkBehaviour.PauseOnDisablePlayOnEnable:
                    case LinkBehaviour.PlayOnEnable:
                        t.DoPlay();
                        break;
                    case LinkBehaviour.PauseOnDisableRestartOnEnable:
                    case LinkBehaviour.RestartOnEnable:
                        t.DoRestart(true, -1f);
                        break;
                }
            }
            return t.active;
        }
    }
}
