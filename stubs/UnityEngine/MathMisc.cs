// Stand-in for UnityEngine (Unity engine): Mathf, Random, Rect, Bounds and Ray.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Float maths helpers, with Unity's definitions.
    /// </summary>
    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Deg2Rad = 0.0174532924f;
        public const float Rad2Deg = 57.29578f;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        /// <summary>1 for zero and positive values, -1 for negative ones (Unity's rule).</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            if (value > 1f)
            {
                return 1f;
            }
            return value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float LerpUnclamped(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - Floor(t / length) * length, 0f, length);
        }

        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Abs(t - length);
        }

        public static float DeltaAngle(float current, float target)
        {
            float l_delta = Repeat(target - current, 360f);
            if (l_delta > 180f)
            {
                l_delta -= 360f;
            }
            return l_delta;
        }

        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
        }
    }

    /// <summary>
    /// Random numbers from a fixed seed, so runs repeat.
    /// </summary>
    public static class Random
    {
        private const int k_defaultSeed = 12345;

        /// <summary>
        /// A fixed seed makes every run start with the same sequence, unlike Unity, which seeds its
        /// generator differently at each start.
        /// </summary>
        private static System.Random s_random = new System.Random(k_defaultSeed);

        /// <summary>Restarts the sequence from a seed (tests and the host use it to repeat a run).</summary>
        public static void InitState(int seed)
        {
            // Even with the same seed the numbers differ from Unity's, since this stub draws from
            // System.Random rather than from Unity's own generator.
            s_random = new System.Random(seed);
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value
        {
            get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>A number from min (included) to max (excluded); min when max is not above min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return s_random.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double l_angle = s_random.NextDouble() * Math.PI * 2.0;
                double l_radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(Math.Cos(l_angle) * l_radius), (float)(Math.Sin(l_angle) * l_radius));
            }
        }
    }

    /// <summary>
    /// An axis-aligned 2D rectangle from (x, y) with a width and a height.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float m_xMin;
        private float m_yMin;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_xMin = x;
            m_yMin = y;
            m_width = width;
            m_height = height;
        }

        public float x
        {
            get { return m_xMin; }
            set { m_xMin = value; }
        }

        public float y
        {
            get { return m_yMin; }
            set { m_yMin = value; }
        }

        public float width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// Read-only in this stub; in Unity xMin, yMin, xMax and yMax can also be set, each moving
        /// one edge while the opposite edge stays put.
        /// </summary>
        public float xMin
        {
            get { return m_xMin; }
        }

        public float yMin
        {
            get { return m_yMin; }
        }

        public float xMax
        {
            get { return m_xMin + m_width; }
        }

        public float yMax
        {
            get { return m_yMin + m_height; }
        }

        public Vector2 position
        {
            get { return new Vector2(m_xMin, m_yMin); }
        }

        public Vector2 size
        {
            get { return new Vector2(m_width, m_height); }
        }

        public Vector2 center
        {
            get { return new Vector2(m_xMin + m_width / 2f, m_yMin + m_height / 2f); }
        }

        public void Set(float x, float y, float width, float height)
        {
            m_xMin = x;
            m_yMin = y;
            m_width = width;
            m_height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public bool Equals(Rect other)
        {
            return m_xMin.Equals(other.m_xMin) && m_yMin.Equals(other.m_yMin) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height);
        }

        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        public override int GetHashCode()
        {
            return m_xMin.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_yMin.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    /// <summary>
    /// An axis-aligned box given by its centre and size.
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_center;
        private Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        /// <summary>
        /// Center, size and extents have no setters in this stub, while Unity lets all three be
        /// set.
        /// </summary>
        public Vector3 center
        {
            get { return m_center; }
        }

        public Vector3 size
        {
            get { return m_extents * 2f; }
        }

        public Vector3 extents
        {
            get { return m_extents; }
        }

        public Vector3 min
        {
            get { return m_center - m_extents; }
        }

        /// <summary>
        /// Internal in this stub, so code outside its assembly cannot read it, unlike Unity, where
        /// max is public.
        /// </summary>
        internal Vector3 max
        {
            get { return m_center + m_extents; }
        }

        /// <summary>The smallest box holding every point (an empty box at the origin for none).</summary>
        internal static Bounds Enclosing(Vector3[] in_points)
        {
            if (in_points == null || in_points.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            Vector3 l_min = in_points[0];
            Vector3 l_max = in_points[0];
            for (int i = 1; i < in_points.Length; i++)
            {
                l_min = Vector3.Min(l_min, in_points[i]);
                l_max = Vector3.Max(l_max, in_points[i]);
            }
            return new Bounds((l_min + l_max) * 0.5f, l_max - l_min);
        }

        public bool Equals(Bounds other)
        {
            return m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents);
        }

        public override bool Equals(object other)
        {
            return other is Bounds && Equals((Bounds)other);
        }

        public override int GetHashCode()
        {
            return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_center, m_extents);
        }
    }

    /// <summary>
    /// A half line: an origin and a unit direction.
    /// </summary>
    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_origin; }
        }

        public Vector3 direction
        {
            get { return m_direction; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_origin, m_direction);
        }
    }
}
