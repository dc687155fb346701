// Stand-in for UnityEngine (Unity engine): the colour types Color and Color32.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A colour with float channels, nominally 0..1.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = 1f;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return LerpUnclamped(a, b, t);
        }

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Hue, saturation and value, each 0..1.</summary>
        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            float l_r = rgbColor.r;
            float l_g = rgbColor.g;
            float l_b = rgbColor.b;
            float l_max = Math.Max(l_r, Math.Max(l_g, l_b));
            float l_min = Math.Min(l_r, Math.Min(l_g, l_b));
            float l_delta = l_max - l_min;
            V = l_max;
            if (l_delta <= 0f)
            {
                H = 0f;
                S = 0f;
                return;
            }
            S = l_max > 0f ? l_delta / l_max : 0f;
            float l_hue;
            if (l_r >= l_max)
            {
                l_hue = (l_g - l_b) / l_delta;
            }
            else if (l_g >= l_max)
            {
                l_hue = 2f + (l_b - l_r) / l_delta;
            }
            else
            {
                l_hue = 4f + (l_r - l_g) / l_delta;
            }
            l_hue /= 6f;
            if (l_hue < 0f)
            {
                l_hue += 1f;
            }
            H = l_hue;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            if (S <= 0f)
            {
                return new Color(V, V, V, 1f);
            }
            float l_h = H * 6f;
            int l_sector = (int)Math.Floor(l_h);
            float l_fraction = l_h - l_sector;
            float l_p = V * (1f - S);
            float l_q = V * (1f - S * l_fraction);
            float l_t = V * (1f - S * (1f - l_fraction));
            switch (((l_sector % 6) + 6) % 6)
            {
                case 0: return new Color(V, l_t, l_p, 1f);
                case 1: return new Color(l_q, V, l_p, 1f);
                case 2: return new Color(l_p, V, l_t, 1f);
                case 3: return new Color(l_p, l_q, V, 1f);
                case 4: return new Color(l_t, l_p, V, 1f);
                default: return new Color(V, l_p, l_q, 1f);
            }
        }

        public static Color operator +(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }

        public static Color operator *(Color a, float b)
        {
            return new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        }

        public static Color operator /(Color a, float b)
        {
            return new Color(a.r / b, a.g / b, a.b / b, a.a / b);
        }

        /// <summary>
        /// Only exact Equals is declared here; Unity's Color also has == and != operators that
        /// compare approximately, as Vector4 does, so code using them does not compile against this
        /// stub.
        /// </summary>
        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        public override bool Equals(object other)
        {
            return other is Color && Equals((Color)other);
        }

        public override int GetHashCode()
        {
            return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    /// <summary>
    /// A colour with byte channels. Declares both implicit conversions with Color, as Unity does.
    /// </summary>
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        private static byte ToByte(float in_channel)
        {
            return (byte)(Mathf.Clamp01(in_channel) * 255f + 0.5f);
        }

        public bool Equals(Color32 other)
        {
            return r == other.r && g == other.g && b == other.b && a == other.a;
        }

        public override bool Equals(object other)
        {
            return other is Color32 && Equals((Color32)other);
        }

        public override int GetHashCode()
        {
            return r | (g << 8) | (b << 16) | (a << 24);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }
}
