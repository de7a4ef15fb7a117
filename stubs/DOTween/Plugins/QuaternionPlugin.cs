// Stand-in for DOTween's Quaternion plugin (DOTween is not available here): rotates through Euler angles the way a RotateMode asks.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal class QuaternionPlugin : TweenPlugin<Quaternion, Vector3>
    {
        private readonly RotateMode mode;
        private bool relative;
        private Quaternion startRotation;

        public QuaternionPlugin(RotateMode mode) { this.mode = mode; }

        public override Vector3 FromValue(Quaternion value)
        {
            startRotation = value;
            return value.eulerAngles;
        }

        public override Vector3 Add(Vector3 start, Vector3 change)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) return change;
            // A relative rotation turns by exactly the given angles, past 360 if asked.
            relative = true;
            return new Vector3(start.x + change.x, start.y + change.y, start.z + change.z);
        }

        public override Quaternion Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Quaternion> getter)
        {
            switch (mode)
            {
                case RotateMode.WorldAxisAdd:
                    return Quaternion.Euler(to.x * position, to.y * position, to.z * position) * startRotation;
                case RotateMode.LocalAxisAdd:
                    return startRotation * Quaternion.Euler(to.x * position, to.y * position, to.z * position);
                case RotateMode.FastBeyond360:
                    return Lerp(from, to, position);
                default:
                    if (relative) return Lerp(from, to, position);
                    // Fast: each angle takes its shorter way round.
                    return Quaternion.Euler(
                        from.x + Shortest(from.x, to.x) * position,
                        from.y + Shortest(from.y, to.y) * position,
                        from.z + Shortest(from.z, to.z) * position);
            }
        }

        private static Quaternion Lerp(Vector3 from, Vector3 to, float position)
        {
            return Quaternion.Euler(
                from.x + (to.x - from.x) * position,
                from.y + (to.y - from.y) * position,
                from.z + (to.z - from.z) * position);
        }

        /// <summary>The change from <paramref name="from"/> to <paramref name="to"/> degrees, within -180..180.</summary>
        internal static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }
    }
}
