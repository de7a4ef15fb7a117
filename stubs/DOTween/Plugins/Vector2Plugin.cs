// Stand-in for DOTween's Vector2 plugin (DOTween is not available here): interpolates a Vector2, optionally on one axis only or snapped.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2>
    {
        private readonly AxisConstraint axis;
        private readonly bool snapping;

        public Vector2Plugin(AxisConstraint axis, bool snapping)
        {
            this.axis = axis;
            this.snapping = snapping;
        }

        public override Vector2 FromValue(Vector2 value) { return value; }

        public override Vector2 Add(Vector2 start, Vector2 change)
        {
            return new Vector2(start.x + change.x, start.y + change.y);
        }

        public override Vector2 Evaluate(Vector2 from, Vector2 to, float position, DOGetter<Vector2> getter)
        {
            float x = Snap(from.x + (to.x - from.x) * position);
            float y = Snap(from.y + (to.y - from.y) * position);
            if (axis == AxisConstraint.None) return new Vector2(x, y);
            Vector2 current = getter();
            if (axis == AxisConstraint.X) return new Vector2(x, current.y);
            if (axis == AxisConstraint.Y) return new Vector2(current.x, y);
            return current;
        }

        private float Snap(float v) { return snapping ? MathF.Round(v) : v; }
    }
}
