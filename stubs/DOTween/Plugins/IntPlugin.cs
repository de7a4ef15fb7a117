// Stand-in for DOTween's int plugin (DOTween is not available here): interpolates an int, rounding each step.
using System;
using DG.Tweening.Core;

namespace DG.Tweening.Plugins
{
    internal sealed class IntPlugin : TweenPlugin<int, int>
    {
        public override int FromValue(int value) { return value; }

        public override int Add(int start, int change) { return start + change; }

        public override int Evaluate(int from, int to, float position, DOGetter<int> getter)
        {
            return (int)Math.Round(from + (to - from) * (double)position);
        }
    }
}
