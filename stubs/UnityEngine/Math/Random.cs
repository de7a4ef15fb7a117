// Stand-in for UnityEngine.Random (the Unity engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's global random number source, backed by System.Random. Seeded unpredictably at start
    /// (as in Unity); InitState or seed makes the sequence repeatable.
    /// </summary>
    public static class Random
    {
        private static readonly object gate = new object();
        private static int currentSeed = Environment.TickCount;
        private static System.Random rng = new System.Random(currentSeed);

        /// <summary>Restarts the sequence from the given seed.</summary>
        public static void InitState(int seed)
        {
            lock (gate)
            {
                currentSeed = seed;
                rng = new System.Random(seed);
            }
        }

        /// <summary>The seed last given (setting it restarts the sequence, like InitState).</summary>
        public static int seed
        {
            get { lock (gate) return currentSeed; }
            set { InitState(value); }
        }

        /// <summary>A random float in 0..1, both ends included.</summary>
        public static float value
        {
            get
            {
                int n;
                lock (gate) n = rng.Next(); // 0 .. int.MaxValue - 1
                return (float)(n / (double)(int.MaxValue - 1));
            }
        }

        /// <summary>A random float in min..max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>
        /// A random int from min up to but not including max. When max is less than min the result
        /// lies in (max, min]; when they are equal min is returned.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (gate)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + rng.NextInt64(0, (long)maxExclusive - minInclusive));
                }
                return (int)(minInclusive - rng.NextInt64(0, (long)minInclusive - maxExclusive));
            }
        }

        /// <summary>A random point inside or on a circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle, radius;
                lock (gate)
                {
                    angle = rng.NextDouble() * 2.0 * Math.PI;
                    radius = Math.Sqrt(rng.NextDouble());
                }
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>A random point inside or on a sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                double radius;
                lock (gate) radius = Math.Pow(rng.NextDouble(), 1.0 / 3.0);
                return dir * (float)radius;
            }
        }

        /// <summary>A random point on the surface of a sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z, angle;
                lock (gate)
                {
                    z = rng.NextDouble() * 2.0 - 1.0;
                    angle = rng.NextDouble() * 2.0 * Math.PI;
                }
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        /// <summary>A random rotation.</summary>
        public static Quaternion rotation { get { return rotationUniform; } }

        /// <summary>A random rotation, uniformly distributed.</summary>
        public static Quaternion rotationUniform
        {
            get
            {
                double u1, u2, u3;
                lock (gate)
                {
                    u1 = rng.NextDouble();
                    u2 = rng.NextDouble();
                    u3 = rng.NextDouble();
                }
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion(
                    (float)(a * Math.Sin(2.0 * Math.PI * u2)),
                    (float)(a * Math.Cos(2.0 * Math.PI * u2)),
                    (float)(b * Math.Sin(2.0 * Math.PI * u3)),
                    (float)(b * Math.Cos(2.0 * Math.PI * u3)));
            }
        }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }

        /// <summary>A random colour with hue, saturation, value and alpha each picked within its range.</summary>
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
