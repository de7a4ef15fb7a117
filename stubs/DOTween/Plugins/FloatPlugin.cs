// Stand-in for DOTween's float plugin (DOTween is not available here): interpolates a float, optionally snapped to whole numbers.
using System;
using DG.Tweening.Core;

namespace DG.Tweening.Plugins
{
    internal sealed class FloatPlugin : TweenPlugin<float, float>
    {
        private readonly bool snapping;

        public FloatPlugin(bool snapping) { this.snapping = snapping; }

        public override float FromValue(float value) { return value; }

        public override float Add(float start, float change) { return start + change; }

        public override float Evaluate(float from, float to, float position, DOGetter<float> getter)
        {
            float v = from + (to - from) * position;
            return snapping ? MathF.Round(v) : v;
        }
    }
}
