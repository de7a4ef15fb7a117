// Stand-in for DOTween's Tweener (DOTween is not available here): a tween of one value, eased over its duration.
using System;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener() : base(false)
        {
        }

        internal override void Render(int loopIndex, float loopPosition, bool backwards)
        {
            float t = duration > 0f ? loopPosition / duration : 1f;
            int increments = 0;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            else if (loopType == LoopType.Incremental) increments = loopIndex;
            Ease ease = easeType == Ease.Unset ? DOTween.defaultEaseType : easeType;
            float eased = EaseManager.Evaluate(ease, t, easeOvershootOrAmplitude, easePeriod);
            if (TargetDestroyed())
            {
                Fail(null);
                return;
            }
            try
            {
                ApplyValue(eased + increments);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Sets the animated value at <paramref name="position"/> (0 = start, 1 = end, beyond for overshoots and increments).</summary>
        internal abstract void ApplyValue(float position);
    }
}
