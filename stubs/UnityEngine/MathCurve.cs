// Stand-in for UnityEngine (Unity engine): AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One key of an AnimationCurve: a time, a value and the slopes in and out.
    /// </summary>
    public struct Keyframe
    {
        private float m_time;
        private float m_value;
        private float m_inTangent;
        private float m_outTangent;
        private int m_tangentMode;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_time = time;
            m_value = value;
            m_inTangent = inTangent;
            m_outTangent = outTangent;
            m_tangentMode = 0;
        }

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public float value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public float inTangent
        {
            get { return m_inTangent; }
            set { m_inTangent = value; }
        }

        public float outTangent
        {
            get { return m_outTangent; }
            set { m_outTangent = value; }
        }

        public int tangentMode
        {
            get { return m_tangentMode; }
            set { m_tangentMode = value; }
        }
    }

    /// <summary>
    /// A curve through keys, evaluated with cubic Hermite segments as Unity does; it holds the
    /// first and last values outside the keys.
    /// </summary>
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_keys, (Keyframe in_a, Keyframe in_b) => in_a.time.CompareTo(in_b.time));
        }

        /// <summary>A copy of the keys, as Unity hands out.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
        }

        public int length
        {
            get { return m_keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_keys[index]; }
        }

        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (m_keys.Length == 1 || time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            Keyframe l_last = m_keys[m_keys.Length - 1];
            if (time >= l_last.time)
            {
                return l_last.value;
            }
            int l_index = 0;
            while (l_index < m_keys.Length - 2 && time >= m_keys[l_index + 1].time)
            {
                l_index++;
            }
            Keyframe l_from = m_keys[l_index];
            Keyframe l_to = m_keys[l_index + 1];
            float l_span = l_to.time - l_from.time;
            if (l_span <= 0f)
            {
                return l_to.value;
            }
            if (float.IsInfinity(l_from.outTangent) || float.IsInfinity(l_to.inTangent))
            {
                // A stepped key holds its value up to the next key.
                return l_from.value;
            }
            float l_t = (time - l_from.time) / l_span;
            float l_t2 = l_t * l_t;
            float l_t3 = l_t2 * l_t;
            float l_h00 = 2f * l_t3 - 3f * l_t2 + 1f;
            float l_h10 = l_t3 - 2f * l_t2 + l_t;
            float l_h01 = -2f * l_t3 + 3f * l_t2;
            float l_h11 = l_t3 - l_t2;
            return l_h00 * l_from.value + l_h10 * l_span * l_from.outTangent + l_h01 * l_to.value + l_h11 * l_span * l_to.inTangent;
        }
    }
}
