// Stand-in for DOTween's Color plugin (DOTween is not available here): interpolates a Color, or only its alpha.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal sealed class ColorPlugin : TweenPlugin<Color, Color>
    {
        private readonly bool alphaOnly;

        public ColorPlugin(bool alphaOnly) { this.alphaOnly = alphaOnly; }

        public override Color FromValue(Color value) { return value; }

        public override Color Add(Color start, Color change)
        {
            if (alphaOnly) return new Color(start.r, start.g, start.b, start.a + change.a);
            return new Color(start.r + change.r, start.g + change.g, start.b + change.b, start.a + change.a);
        }

        public override Color Evaluate(Color from, Color to, float position, DOGetter<Color> getter)
        {
            float a = from.a + (to.a - from.a) * position;
            if (alphaOnly)
            {
                // Only the alpha moves; the colour keeps whatever it is now.
                Color current = getter();
                return new Color(current.r, current.g, current.b, a);
            }
            return new Color(
                from.r + (to.r - from.r) * position,
                from.g + (to.g - from.g) * position,
                from.b + (to.b - from.b) * position,
                a);
        }
    }
}
