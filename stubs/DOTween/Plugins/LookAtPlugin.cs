// Stand-in for DOTween's look-at rotation (DOTween is not available here): turns a Transform to face a point, the end found when the tween starts.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal sealed class LookAtPlugin : QuaternionPlugin
    {
        private readonly Transform transform;
        private readonly Vector3 towards;
        private readonly AxisConstraint axis;
        private readonly Vector3 up;

        public LookAtPlugin(Transform transform, Vector3 towards, AxisConstraint axis, Vector3 up) : base(RotateMode.Fast)
        {
            this.transform = transform;
            this.towards = towards;
            this.axis = axis;
            this.up = up;
        }

        public override Vector3 Add(Vector3 start, Vector3 change) { return change; }

        public override Vector3 ResolveEnd(Vector3 start, Vector3 end, float duration)
        {
            Vector3 position = transform.position;
            var direction = new Vector3(towards.x - position.x, towards.y - position.y, towards.z - position.z);
            if (Math.Abs(direction.x) < 1e-6f && Math.Abs(direction.y) < 1e-6f && Math.Abs(direction.z) < 1e-6f)
            {
                return start;
            }
            Vector3 look = Quaternion.LookRotation(direction, up).eulerAngles;
            switch (axis)
            {
                case AxisConstraint.X: return new Vector3(look.x, start.y, start.z);
                case AxisConstraint.Y: return new Vector3(start.x, look.y, start.z);
                case AxisConstraint.Z: return new Vector3(start.x, start.y, look.z);
                default: return look;
            }
        }
    }
}
