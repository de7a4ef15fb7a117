// Stand-in for UnityEngine.Gradient (the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A colour ramp over time 0..1, made of colour keys and alpha keys that are evaluated separately.
    /// A new gradient is opaque white throughout.
    /// </summary>
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        [SerializeField] private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        [SerializeField] private GradientMode m_Mode = GradientMode.Blend;

        public Gradient() { }

        /// <summary>A copy of the colour keys, in time order; setting replaces them.</summary>
        public GradientColorKey[] colorKeys
        {
            get { return m_ColorKeys == null ? new GradientColorKey[0] : (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortColorKeys(value); }
        }

        /// <summary>A copy of the alpha keys, in time order; setting replaces them.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return m_AlphaKeys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortAlphaKeys(value); }
        }

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        /// <summary>
        /// This stub keeps every colour and alpha key it is given, while a Unity gradient holds at
        /// most 8 of each.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortColorKeys(colorKeys);
            m_AlphaKeys = SortAlphaKeys(alphaKeys);
        }

        /// <summary>The colour (with alpha) at time, which is clamped to 0..1.</summary>
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            GradientColorKey[] keys = m_ColorKeys;
            if (keys == null || keys.Length == 0) return Color.white;
            if (time <= keys[0].time) return keys[0].color;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].color;
            for (int i = 0; i < last; i++)
            {
                GradientColorKey a = keys[i], b = keys[i + 1];
                if (time <= b.time)
                {
                    if (m_Mode == GradientMode.Fixed) return b.color;
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return Color.LerpUnclamped(a.color, b.color, t);
                }
            }
            return keys[last].color;
        }

        private float EvaluateAlpha(float time)
        {
            GradientAlphaKey[] keys = m_AlphaKeys;
            if (keys == null || keys.Length == 0) return 1f;
            if (time <= keys[0].time) return keys[0].alpha;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].alpha;
            for (int i = 0; i < last; i++)
            {
                GradientAlphaKey a = keys[i], b = keys[i + 1];
                if (time <= b.time)
                {
                    if (m_Mode == GradientMode.Fixed) return b.alpha;
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return a.alpha + (b.alpha - a.alpha) * t;
                }
            }
            return keys[last].alpha;
        }

        private static GradientColorKey[] SortColorKeys(GradientColorKey[] keys)
        {
            if (keys == null) return new GradientColorKey[0];
            var list = new List<GradientColorKey>(keys);
            StableSort(list, k => k.time);
            return list.ToArray();
        }

        private static GradientAlphaKey[] SortAlphaKeys(GradientAlphaKey[] keys)
        {
            if (keys == null) return new GradientAlphaKey[0];
            var list = new List<GradientAlphaKey>(keys);
            StableSort(list, k => k.time);
            return list.ToArray();
        }

        private static void StableSort<T>(List<T> list, Func<T, float> time)
        {
            // Insertion sort: the lists are short (Unity allows at most 8 keys) and order of equal times is kept.
            for (int i = 1; i < list.Count; i++)
            {
                T item = list[i];
                int j = i - 1;
                while (j >= 0 && time(list[j]) > time(item))
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = item;
            }
        }

        public override bool Equals(object o) { return Equals(o as Gradient); }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            GradientColorKey[] ca = colorKeys, cb = other.colorKeys;
            GradientAlphaKey[] aa = alphaKeys, ab = other.alphaKeys;
            if (m_Mode != other.m_Mode || ca.Length != cb.Length || aa.Length != ab.Length) return false;
            for (int i = 0; i < ca.Length; i++)
            {
                if (!ca[i].time.Equals(cb[i].time) || !ca[i].color.Equals(cb[i].color)) return false;
            }
            for (int i = 0; i < aa.Length; i++)
            {
                if (!aa[i].time.Equals(ab[i].time) || !aa[i].alpha.Equals(ab[i].alpha)) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int h = (int)m_Mode;
                foreach (GradientColorKey k in colorKeys) h = h * 31 + k.color.GetHashCode() ^ k.time.GetHashCode();
                foreach (GradientAlphaKey k in alphaKeys) h = h * 31 + k.alpha.GetHashCode() ^ k.time.GetHashCode();
                return h;
            }
        }
    }
}
