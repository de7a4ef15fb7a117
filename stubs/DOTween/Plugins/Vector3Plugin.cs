// Stand-in for DOTween's Vector3 plugin (DOTween is not available here): interpolates a Vector3, optionally on one axis only or snapped.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3>
    {
        private readonly AxisConstraint axis;
        private readonly bool snapping;

        public Vector3Plugin(AxisConstraint axis, bool snapping)
        {
            this.axis = axis;
            this.snapping = snapping;
        }

        public override Vector3 FromValue(Vector3 value) { return value; }

        public override Vector3 Add(Vector3 start, Vector3 change)
        {
            return new Vector3(start.x + change.x, start.y + change.y, start.z + change.z);
        }

        public override Vector3 Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Vector3> getter)
        {
            float x = Snap(from.x + (to.x - from.x) * position);
            float y = Snap(from.y + (to.y - from.y) * position);
            float z = Snap(from.z + (to.z - from.z) * position);
            if (axis == AxisConstraint.None) return new Vector3(x, y, z);
            Vector3 current = getter();
            switch (axis)
            {
                case AxisConstraint.X: return new Vector3(x, current.y, current.z);
                case AxisConstraint.Y: return new Vector3(current.x, y, current.z);
                case AxisConstraint.Z: return new Vector3(current.x, current.y, z);
                default: return current;
            }
        }

        private float Snap(float v) { return snapping ? MathF.Round(v) : v; }
    }
}
