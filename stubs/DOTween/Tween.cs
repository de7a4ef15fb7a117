// Stand-in for DOTween's Tween (DOTween is not available here): the timeline every tween and sequence shares; advances on the engine's frames.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public string stringId;
        public int intId = -999;
        public object target;
        public TweenCallback onPlay;
        public TweenCallback onPause;
        public TweenCallback onRewind;
        public TweenCallback onUpdate;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public bool isRelative;
        public float easeOvershootOrAmplitude;
        public float easePeriod;

        /// <summary>False once the tween is killed.</summary>
        public bool active { get; internal set; }

        /// <summary>True once the tween has started at least once (after its delay).</summary>
        public bool playedOnce { get; private set; }

        /// <summary>The position within the tween, loops included, delay excluded.</summary>
        public float fullPosition
        {
            get { return Math.Max(0f, elapsed - delay); }
            set { GotoPosition(value, isPlaying); }
        }

        public bool hasLoops { get { return loops == -1 || loops > 1; } }

        internal TweenCallback onStart;
        internal Ease easeType;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill;
        internal bool isIndependentUpdate;
        internal UpdateType updateType;
        internal bool isPlaying;
        internal bool isComplete;
        internal bool startupDone;
        internal bool onStartCalled;
        internal Sequence sequenceParent;
        internal GameObject linkTarget;
        internal LinkBehaviour linkBehaviour;
        internal bool linkWasActive;
        /// <summary>A nested tween whose target is gone: the sequence goes on without it.</summary>
        internal bool failed;
        /// <summary>Set while a sequence completes without its internal callbacks.</summary>
        internal bool muted;

        // Time since the tween began, its delay included.
        internal float elapsed;
        internal int completedLoops;
        internal int currentLoop;

        internal Tween(bool isSequence)
        {
            active = true;
            isPlaying = true;
            autoKill = DOTween.defaultAutoKill;
            loopType = DOTween.defaultLoopType;
            easeType = isSequence ? Ease.Linear : DOTween.defaultEaseType;
            easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
            easePeriod = DOTween.defaultEasePeriod;
            isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
            updateType = DOTween.defaultUpdateType;
        }

        internal bool IsNested { get { return sequenceParent != null; } }

        /// <summary>Loops as they count here: a nested tween cannot loop forever.</summary>
        internal int EffectiveLoops { get { return loops < 0 && IsNested ? 1 : loops; } }

        /// <summary>The delay plus every loop; infinite for an endless standalone tween.</summary>
        internal float FullDuration
        {
            get
            {
                int l = EffectiveLoops;
                return l < 0 ? float.PositiveInfinity : delay + duration * l;
            }
        }

        /// <summary>The length this tween takes inside a sequence.</summary>
        internal float NestedDuration { get { return delay + duration * Math.Max(1, loops); } }

        /// <summary>Captures start values when the tween first runs (after its delay).</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at <paramref name="loopPosition"/> within loop <paramref name="loopIndex"/>.</summary>
        internal abstract void Render(int loopIndex, float loopPosition, bool backwards);

        /// <summary>Called when a forward move passes from loop <paramref name="fromLoop"/> into a later one.</summary>
        internal virtual void OnLoopsCrossed(int fromLoop, int toLoop) { }

        /// <summary>Mutes the tween's own callbacks (a nested tween while its sequence completes silently).</summary>
        internal virtual void SetMuted(bool value) { muted = value; }

        /// <summary>Mutes what a sequence holds (its callbacks and nested tweens), not the tween's own callbacks.</summary>
        internal virtual void MuteInternals(bool value) { }

        internal virtual void KillNested() { }

        /// <summary>Moves the tween to <paramref name="e"/> seconds after its beginning (delay included).</summary>
        internal void GotoElapsed(float e)
        {
            if (!active || failed) return;
            if (e < 0f || float.IsNaN(e)) e = 0f;
            bool backwards = e < elapsed;
            elapsed = e;

            if (e < delay)
            {
                if (startupDone)
                {
                    isComplete = false;
                    completedLoops = 0;
                    currentLoop = 0;
                    Render(0, 0f, true);
                }
                return;
            }

            float pos = e - delay;
            if (!startupDone)
            {
                startupDone = true;
                try
                {
                    Startup();
                }
                catch (Exception ex)
                {
                    Fail(ex);
                    return;
                }
                if (!active || failed) return;
            }
            if (!onStartCalled)
            {
                onStartCalled = true;
                playedOnce = true;
                Invoke(onStart);
                if (!active) return;
                if (!IsNested) Invoke(onPlay);
                if (!active) return;
            }

            int l = EffectiveLoops;
            bool complete = l >= 0 && pos >= duration * l;
            int loopIndex;
            float loopPosition;
            if (complete)
            {
                loopIndex = Math.Max(0, l - 1);
                loopPosition = duration;
            }
            else if (duration <= 0f)
            {
                loopIndex = 0;
                loopPosition = 0f;
            }
            else
            {
                double index = Math.Floor(pos / (double)duration);
                loopIndex = index > int.MaxValue - 1 ? int.MaxValue - 1 : (int)index;
                loopPosition = Math.Clamp(pos - loopIndex * duration, 0f, duration);
            }
            int nowCompleted = complete ? l : loopIndex;

            if (backwards)
            {
                isComplete = complete;
                completedLoops = nowCompleted;
                currentLoop = loopIndex;
                Render(loopIndex, loopPosition, true);
                if (!active) return;
                Invoke(onUpdate);
                return;
            }

            if (loopIndex > currentLoop)
            {
                OnLoopsCrossed(currentLoop, loopIndex);
                if (!active) return;
            }
            currentLoop = loopIndex;
            Render(loopIndex, loopPosition, false);
            if (!active || failed) return;
            Invoke(onUpdate);
            if (!active) return;

            int steps = Math.Min(nowCompleted - completedLoops, 100);
            completedLoops = nowCompleted;
            for (int i = 0; i < steps; i++)
            {
                Invoke(onStepComplete);
                if (!active) return;
            }

            if (complete && !isComplete)
            {
                isComplete = true;
                if (!IsNested) isPlaying = false;
                Invoke(onComplete);
            }
        }

        /// <summary>Goes to <paramref name="position"/> (delay excluded), as Goto does.</summary>
        internal void GotoPosition(float position, bool andPlay)
        {
            if (!active || IsNested) return;
            float full = FullDuration;
            float e = delay + Math.Max(0f, position);
            if (e > full) e = full;
            GotoElapsed(e);
            if (!active) return;
            isPlaying = andPlay && !isComplete;
            TweenManager.KillIfDone(this);
        }

        internal void DoPlay()
        {
            if (!active || IsNested) return;
            if (isPlaying || isComplete) return;
            isPlaying = true;
            if (onStartCalled) Invoke(onPlay);
        }

        internal void DoPause()
        {
            if (!active || IsNested) return;
            if (!isPlaying) return;
            isPlaying = false;
            Invoke(onPause);
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || IsNested) return;
            isPlaying = false;
            float e = includeDelay ? 0f : delay;
            bool moved = elapsed != e || isComplete;
            elapsed = e;
            isComplete = false;
            completedLoops = 0;
            currentLoop = 0;
            if (startupDone)
            {
                Render(0, 0f, true);
                if (!active) return;
            }
            if (moved) Invoke(onRewind);
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active || IsNested) return;
            if (changeDelayTo >= 0f) delay = changeDelayTo;
            DoRewind(includeDelay);
            if (!active) return;
            isPlaying = true;
            if (onStartCalled) Invoke(onPlay);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || IsNested) return;
            if (EffectiveLoops < 0) return;
            if (!isComplete)
            {
                if (!withCallbacks) MuteInternals(true);
                try
                {
                    GotoElapsed(FullDuration);
                }
                finally
                {
                    MuteInternals(false);
                }
            }
            if (!active) return;
            isPlaying = false;
            if (autoKill) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active || IsNested) return;
            if (complete)
            {
                DoComplete(false);
                if (!active) return;
            }
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            KillNested();
            Invoke(onKill);
        }

        /// <summary>The target (or the start values' source) is gone: a standalone tween dies, a nested one is skipped.</summary>
        internal void Fail(Exception ex)
        {
            if (ex != null)
            {
                Debug.LogWarning("DOTween: a tween's target or getter/setter failed, so the tween is " +
                                 (IsNested ? "skipped inside its sequence" : "killed") + ": " + ex.Message);
            }
            if (IsNested)
            {
                failed = true;
            }
            else
            {
                DoKill(false);
            }
        }

        /// <summary>True when the tween's target (a UnityEngine.Object) has been destroyed.</summary>
        internal bool TargetDestroyed()
        {
            var unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }

        internal void Invoke(TweenCallback callback)
        {
            if (callback == null || muted) return;
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
