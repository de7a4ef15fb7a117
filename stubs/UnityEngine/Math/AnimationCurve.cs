// Stand-in for UnityEngine.AnimationCurve (the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A curve of keys evaluated with cubic Hermite interpolation between them, using each key's
    /// out tangent and the next key's in tangent. Outside the keys the wrap modes apply (clamped by default).
    /// </summary>
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];
        [SerializeField] private WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] private WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // ---- keys ----

        /// <summary>A copy of the keys, in time order; setting replaces them all.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])Keys.Clone(); }
            set { m_Curve = Sorted(value); }
        }

        public int length { get { return Keys.Length; } }

        public Keyframe this[int index] { get { return Keys[index]; } }

        public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
        public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

        private Keyframe[] Keys
        {
            get
            {
                if (m_Curve == null) m_Curve = new Keyframe[0];
                return m_Curve;
            }
        }

        private static Keyframe[] Sorted(Keyframe[] source)
        {
            if (source == null) return new Keyframe[0];
            // A stable sort by time.
            var indexed = new List<KeyValuePair<int, Keyframe>>();
            for (int i = 0; i < source.Length; i++) indexed.Add(new KeyValuePair<int, Keyframe>(i, source[i]));
            indexed.Sort((a, b) =>
            {
                int c = a.Value.time.CompareTo(b.Value.time);
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            var result = new Keyframe[indexed.Count];
            for (int i = 0; i < result.Length; i++) result[i] = indexed[i].Value;
            return result;
        }

        /// <summary>Adds a key with smooth tangents; returns its index, or -1 when a key already has that time.</summary>
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SetAutoTangents(index);
            return index;
        }

        /// <summary>Adds the key as given; returns its index, or -1 when a key already has that time.</summary>
        public int AddKey(Keyframe key)
        {
            Keyframe[] current = Keys;
            for (int i = 0; i < current.Length; i++)
            {
                if (current[i].time == key.time) return -1;
            }
            int index = 0;
            while (index < current.Length && current[index].time < key.time) index++;
            var list = new List<Keyframe>(current);
            list.Insert(index, key);
            m_Curve = list.ToArray();
            return index;
        }

        /// <summary>
        /// Replaces the key at index with key and returns its new index. When another key already has
        /// key's time, the moved key keeps its old time.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            var list = new List<Keyframe>(Keys);
            Keyframe old = list[index];
            list.RemoveAt(index);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].time == key.time)
                {
                    key.time = old.time;
                    break;
                }
            }
            int insertAt = 0;
            while (insertAt < list.Count && list[insertAt].time < key.time) insertAt++;
            list.Insert(insertAt, key);
            m_Curve = list.ToArray();
            return insertAt;
        }

        public void RemoveKey(int index)
        {
            var list = new List<Keyframe>(Keys);
            list.RemoveAt(index);
            m_Curve = list.ToArray();
        }

        public void ClearKeys() { m_Curve = new Keyframe[0]; }

        public void CopyFrom(AnimationCurve other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            m_Curve = (Keyframe[])other.Keys.Clone();
            m_PreInfinity = other.m_PreInfinity;
            m_PostInfinity = other.m_PostInfinity;
        }

        /// <summary>Evens out the key's in and out tangents so the curve passes smoothly through it.</summary>
        public void SmoothTangents(int index, float weight)
        {
            Keyframe[] current = Keys;
            Keyframe k = current[index];
            float tangent = (k.inTangent + k.outTangent) * 0.5f;
            if (float.IsInfinity(k.inTangent) || float.IsInfinity(k.outTangent) || float.IsNaN(tangent)) tangent = 0f;
            k.inTangent = tangent;
            k.outTangent = tangent;
            current[index] = k;
        }

        // Smooth (auto) tangents from the neighbouring keys; flat at the ends.
        private void SetAutoTangents(int index)
        {
            Keyframe[] current = Keys;
            Keyframe k = current[index];
            float tangent = 0f;
            if (index > 0 && index < current.Length - 1)
            {
                Keyframe prev = current[index - 1];
                Keyframe next = current[index + 1];
                float dt = next.time - prev.time;
                if (dt > 0f) tangent = (next.value - prev.value) / dt;
            }
            k.inTangent = tangent;
            k.outTangent = tangent;
            current[index] = k;
        }

        // ---- evaluation ----

        /// <summary>The curve's value at time.</summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = Keys;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;

            float start = k[0].time;
            float end = k[k.Length - 1].time;
            float span = end - start;

            if (time < start)
            {
                if (span > 0f && m_PreInfinity == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
                else if (span > 0f && m_PreInfinity == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
                else return k[0].value;
            }
            else if (time > end)
            {
                if (span > 0f && m_PostInfinity == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
                else if (span > 0f && m_PostInfinity == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
                else return k[k.Length - 1].value;
            }

            // Last key whose time is at or before 'time' (binary search).
            int lo = 0, hi = k.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (k[mid].time <= time) lo = mid;
                else hi = mid;
            }
            return EvaluateSegment(k[lo], k[hi], time);
        }

        private static float EvaluateSegment(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            // An infinite tangent makes the segment a step that holds the first key's value.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;

            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt;
        }

        // ---- factories ----

        /// <summary>A flat curve holding value from timeStart to timeEnd.</summary>
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>An S-shaped curve from (timeStart, valueStart) to (timeEnd, valueEnd), flat at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // ---- equality ----

        public override bool Equals(object o) { return Equals(o as AnimationCurve); }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            Keyframe[] a = Keys, b = other.Keys;
            if (a.Length != b.Length || m_PreInfinity != other.m_PreInfinity || m_PostInfinity != other.m_PostInfinity) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (!a[i].time.Equals(b[i].time) || !a[i].value.Equals(b[i].value)
                    || !a[i].inTangent.Equals(b[i].inTangent) || !a[i].outTangent.Equals(b[i].outTangent)) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int h = 17;
                foreach (Keyframe key in Keys)
                {
                    h = h * 31 + key.time.GetHashCode();
                    h = h * 31 + key.value.GetHashCode();
                }
                return h;
            }
        }
    }
}
