// Stand-in for DOTween's shake tweens (DOTween is not available here): jolts a position around its start and brings it back.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    internal sealed class ShakePlugin : TweenPlugin<Vector3, Vector3>
    {
        private readonly Vector3 strength;
        private readonly int vibrato;
        private readonly float randomness;
        private readonly bool snapping;
        private readonly bool fadeOut;
        private readonly bool flat;
        // The offset from the start at the end of each segment; the last is zero.
        private Vector3[] points;

        public ShakePlugin(Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut, bool flat)
        {
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.snapping = snapping;
            this.fadeOut = fadeOut;
            this.flat = flat;
        }

        public override Vector3 FromValue(Vector3 value) { return value; }

        public override Vector3 Add(Vector3 start, Vector3 change) { return change; }

        public override Vector3 ResolveEnd(Vector3 start, Vector3 end, float duration)
        {
            int segments = Math.Max(2, (int)MathF.Round(vibrato * duration));
            points = new Vector3[segments];
            float spread = Math.Clamp(randomness, 0f, 180f);
            float heading = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < segments - 1; i++)
            {
                float decay = fadeOut ? 1f - (float)i / (segments - 1) : 1f;
                // Each jolt goes roughly the other way from the last one, turned by up to randomness degrees.
                if (i > 0) heading += 180f + UnityEngine.Random.Range(-spread, spread);
                float h = heading * MathF.PI / 180f;
                float e = flat ? 0f : UnityEngine.Random.Range(-spread, spread) * 0.5f * MathF.PI / 180f;
                float x = MathF.Cos(e) * MathF.Cos(h);
                float y = flat ? MathF.Sin(h) : MathF.Sin(e);
                float z = flat ? 0f : MathF.Cos(e) * MathF.Sin(h);
                points[i] = new Vector3(x * strength.x * decay, y * strength.y * decay, z * strength.z * decay);
            }
            points[segments - 1] = new Vector3(0f, 0f, 0f);
            return start;
        }

        public override Vector3 Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Vector3> getter)
        {
            if (points == null || position <= 0f || position >= 1f) return from;
            float f = position * points.Length;
            int i = Math.Min((int)f, points.Length - 1);
            float frac = f - i;
            Vector3 a = i == 0 ? new Vector3(0f, 0f, 0f) : points[i - 1];
            Vector3 b = points[i];
            return new Vector3(
                Snap(from.x + a.x + (b.x - a.x) * frac),
                Snap(from.y + a.y + (b.y - a.y) * frac),
                Snap(from.z + a.z + (b.z - a.z) * frac));
        }

        private float Snap(float v) { return snapping ? MathF.Round(v) : v; }
    }
}
