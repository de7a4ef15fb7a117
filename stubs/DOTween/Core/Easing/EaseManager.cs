// Stand-in for DOTween's EaseManager (DOTween is not available here): computes the easing curves from their standard formulas.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        private const float HalfPi = MathF.PI / 2f;
        private const float TwoPi = MathF.PI * 2f;

        /// <summary>
        /// The eased fraction for a tween that is at <paramref name="time"/> of <paramref name="duration"/>.
        /// Back uses <paramref name="overshootOrAmplitude"/> as its overshoot, Elastic as its amplitude;
        /// <paramref name="period"/> is the elastic period as a fraction of the duration (0 = the standard one).
        /// </summary>
        public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f) return 1f;
            return Evaluate(easeType, time / duration, overshootOrAmplitude, period);
        }

        /// <summary>The eased value of the fraction <paramref name="t"/> (0 at the start, 1 at the end).</summary>
        public static float Evaluate(Ease easeType, float t, float overshootOrAmplitude, float period)
        {
            if (t <= 0f) return easeType == Ease.INTERNAL_Zero ? 1f : 0f;
            if (t >= 1f) return 1f;
            switch (easeType)
            {
                case Ease.Linear:
                case Ease.Unset:
                // Custom ease curves are not applied in this stub. INTERNAL_Custom gives plain
                // linear progress, and Evaluate takes no custom ease function, whereas DOTween's
                // EaseManager calls the tween's custom ease function for this case.
                case Ease.INTERNAL_Custom:
                    return t;
                case Ease.INTERNAL_Zero:
                    return 1f;
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    return t < 0.5f
                        ? 0.5f * MathF.Pow(2f, 20f * t - 10f)
                        : 1f - 0.5f * MathF.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - MathF.Sqrt(1f - 4f * t * t))
                        : 0.5f * (MathF.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InBack: return InBack(t, overshootOrAmplitude);
                case Ease.OutBack: return 1f - InBack(1f - t, overshootOrAmplitude);
                case Ease.InOutBack:
                {
                    float s = overshootOrAmplitude * 1.525f;
                    return t < 0.5f
                        ? 0.5f * InBack(2f * t, s)
                        : 0.5f * (2f - InBack(2f - 2f * t, s));
                }
                case Ease.InElastic: return InElastic(t, overshootOrAmplitude, period > 0f ? period : 0.3f);
                case Ease.OutElastic: return 1f - InElastic(1f - t, overshootOrAmplitude, period > 0f ? period : 0.3f);
                case Ease.InOutElastic:
                {
                    float p = period > 0f ? period : 0.45f;
                    return t < 0.5f
                        ? 0.5f * InElastic(2f * t, overshootOrAmplitude, p)
                        : 1f - 0.5f * InElastic(2f - 2f * t, overshootOrAmplitude, p);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f
                        ? 0.5f * (1f - OutBounce(1f - 2f * t))
                        : 0.5f * (1f + OutBounce(2f * t - 1f));
                case Ease.Flash: return Flash(t, overshootOrAmplitude, period, 0);
                case Ease.InFlash: return Flash(t, overshootOrAmplitude, period, 1);
                case Ease.OutFlash: return Flash(t, overshootOrAmplitude, period, 2);
                case Ease.InOutFlash: return Flash(t, overshootOrAmplitude, period, 3);
                default:
                    return t;
            }
        }

        private static float In(float t, int power) { return MathF.Pow(t, power); }

        private static float Out(float t, int power)
        {
            float sign = power % 2 == 0 ? -1f : 1f;
            return 1f + sign * MathF.Pow(t - 1f, power);
        }

        private static float InOut(float t, int power)
        {
            return t < 0.5f
                ? 0.5f * MathF.Pow(2f * t, power)
                : 1f - 0.5f * MathF.Pow(2f - 2f * t, power);
        }

        private static float InBack(float t, float s)
        {
            return t * t * ((s + 1f) * t - s);
        }

        // Penner's elastic: an exponentially growing sine; amplitudes below 1 are raised to 1.
        private static float InElastic(float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float a = amplitude;
            float s;
            if (a < 1f)
            {
                a = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * MathF.Asin(1f / a);
            }
            float u = t - 1f;
            return -(a * MathF.Pow(2f, 10f * u) * MathF.Sin((u - s) * TwoPi / period));
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        // Flash eases (an approximation of DOTween's): the value runs toward the end and back <overshoot> times (rounded), the flashes
        // damped by <period> (-1..1: negative damps toward the start, positive toward the end); the
        // In/Out/InOut forms shape the underlying progress with a quadratic curve.
        private static float Flash(float t, float overshoot, float period, int shape)
        {
            int steps = Math.Max(1, (int)MathF.Round(overshoot));
            float stepSize = 1f / steps;
            int step = Math.Min(steps - 1, (int)(t / stepSize));
            float local = (t - step * stepSize) / stepSize;
            // Each step goes 0 -> 1 -> 0 (a flash); the last step of an odd count stays at 1.
            bool goingBack = step % 2 == 1;
            float flash = goingBack ? 1f - local : local;
            float progress;
            switch (shape)
            {
                case 1: progress = t * t; break;
                case 2: progress = 1f - (1f - t) * (1f - t); break;
                case 3: progress = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t); break;
                default: progress = t; break;
            }
            float damp = Math.Clamp(period, -1f, 1f);
            float envelope = damp < 0f ? 1f + damp * progress : 1f;
            float floor = damp > 0f ? damp * progress : 0f;
            return floor + (envelope - floor) * flash;
        }
    }
}
