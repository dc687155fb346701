// Stand-in for UnityEngine (Unity engine): the Quaternion rotation type.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation. Euler angles are in degrees and apply in Unity's order: z, then x, then y.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public Vector3 eulerAngles
        {
            get
            {
                // The rotation matrix is Ry * Rx * Rz.
                float l_m02 = 2f * (x * z + w * y);
                float l_m12 = 2f * (y * z - w * x);
                float l_m22 = 1f - 2f * (x * x + y * y);
                float l_m10 = 2f * (x * y + w * z);
                float l_m11 = 1f - 2f * (x * x + z * z);
                float l_m00 = 1f - 2f * (y * y + z * z);
                float l_m20 = 2f * (x * z - w * y);

                float l_sinX = Mathf.Clamp(-l_m12, -1f, 1f);
                float l_angleX = (float)Math.Asin(l_sinX);
                float l_angleY;
                float l_angleZ;
                if (Math.Abs(l_sinX) < 0.99999f)
                {
                    l_angleY = (float)Math.Atan2(l_m02, l_m22);
                    l_angleZ = (float)Math.Atan2(l_m10, l_m11);
                }
                else
                {
                    // Gimbal lock: put the whole turn about y.
                    l_angleY = (float)Math.Atan2(-l_m20, l_m00);
                    l_angleZ = 0f;
                }
                return new Vector3(
                    MakePositive(l_angleX * Mathf.Rad2Deg),
                    MakePositive(l_angleY * Mathf.Rad2Deg),
                    MakePositive(l_angleZ * Mathf.Rad2Deg));
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            float l_halfX = x * Mathf.Deg2Rad * 0.5f;
            float l_halfY = y * Mathf.Deg2Rad * 0.5f;
            float l_halfZ = z * Mathf.Deg2Rad * 0.5f;
            Quaternion l_qx = new Quaternion((float)Math.Sin(l_halfX), 0f, 0f, (float)Math.Cos(l_halfX));
            Quaternion l_qy = new Quaternion(0f, (float)Math.Sin(l_halfY), 0f, (float)Math.Cos(l_halfY));
            Quaternion l_qz = new Quaternion(0f, 0f, (float)Math.Sin(l_halfZ), (float)Math.Cos(l_halfZ));
            return l_qy * l_qx * l_qz;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float l_length = axis.magnitude;
            if (l_length < Vector3.kEpsilon)
            {
                return identity;
            }
            Vector3 l_axis = axis / l_length;
            float l_half = angle * Mathf.Deg2Rad * 0.5f;
            float l_sin = (float)Math.Sin(l_half);
            return new Quaternion(l_axis.x * l_sin, l_axis.y * l_sin, l_axis.z * l_sin, (float)Math.Cos(l_half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float l_lengthSq = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (l_lengthSq <= 0f)
            {
                return identity;
            }
            float l_inv = 1f / l_lengthSq;
            return new Quaternion(-rotation.x * l_inv, -rotation.y * l_inv, -rotation.z * l_inv, rotation.w * l_inv);
        }

        /// <summary>The rotation whose forward (z) axis looks along forward, with y as near world up as it can.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// Internal in this stub, unlike Unity, where the overload that takes an up vector is
        /// public.
        /// </summary>
        internal static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 l_forward = forward.normalized;
            // A zero forward returns identity silently here; Unity also returns identity but logs
            // a message that the viewing vector is zero.
            if (l_forward.sqrMagnitude < Vector3.kEpsilon)
            {
                return identity;
            }
            Vector3 l_right = Vector3.Cross(upwards, l_forward);
            if (l_right.sqrMagnitude < Vector3.kEpsilon * Vector3.kEpsilon)
            {
                // Forward is parallel to up: keep x as right, as Unity does for straight up or down.
                l_right = Vector3.right;
            }
            l_right = l_right.normalized;
            Vector3 l_up = Vector3.Cross(l_forward, l_right);
            return FromBasis(l_right, l_up, l_forward);
        }

        /// <summary>The rotation whose matrix has the columns right, up and forward.</summary>
        internal static Quaternion FromBasis(Vector3 in_right, Vector3 in_up, Vector3 in_forward)
        {
            float l_m00 = in_right.x, l_m01 = in_up.x, l_m02 = in_forward.x;
            float l_m10 = in_right.y, l_m11 = in_up.y, l_m12 = in_forward.y;
            float l_m20 = in_right.z, l_m21 = in_up.z, l_m22 = in_forward.z;
            float l_trace = l_m00 + l_m11 + l_m22;
            Quaternion l_q;
            if (l_trace > 0f)
            {
                float l_s = (float)Math.Sqrt(l_trace + 1f) * 2f;
                l_q = new Quaternion((l_m21 - l_m12) / l_s, (l_m02 - l_m20) / l_s, (l_m10 - l_m01) / l_s, 0.25f * l_s);
            }
            else if (l_m00 > l_m11 && l_m00 > l_m22)
            {
                float l_s = (float)Math.Sqrt(1f + l_m00 - l_m11 - l_m22) * 2f;
                l_q = new Quaternion(0.25f * l_s, (l_m01 + l_m10) / l_s, (l_m02 + l_m20) / l_s, (l_m21 - l_m12) / l_s);
            }
            else if (l_m11 > l_m22)
            {
                float l_s = (float)Math.Sqrt(1f + l_m11 - l_m00 - l_m22) * 2f;
                l_q = new Quaternion((l_m01 + l_m10) / l_s, 0.25f * l_s, (l_m12 + l_m21) / l_s, (l_m02 - l_m20) / l_s);
            }
            else
            {
                float l_s = (float)Math.Sqrt(1f + l_m22 - l_m00 - l_m11) * 2f;
                l_q = new Quaternion((l_m02 + l_m20) / l_s, (l_m12 + l_m21) / l_s, 0.25f * l_s, (l_m10 - l_m01) / l_s);
            }
            return l_q.Normalised();
        }

        internal Quaternion Normalised()
        {
            float l_length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            if (l_length < 1E-10f)
            {
                return identity;
            }
            return new Quaternion(x / l_length, y / l_length, z / l_length, w / l_length);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float l_x = rotation.x * 2f;
            float l_y = rotation.y * 2f;
            float l_z = rotation.z * 2f;
            float l_xx = rotation.x * l_x;
            float l_yy = rotation.y * l_y;
            float l_zz = rotation.z * l_z;
            float l_xy = rotation.x * l_y;
            float l_xz = rotation.x * l_z;
            float l_yz = rotation.y * l_z;
            float l_wx = rotation.w * l_x;
            float l_wy = rotation.w * l_y;
            float l_wz = rotation.w * l_z;
            return new Vector3(
                (1f - (l_yy + l_zz)) * point.x + (l_xy - l_wz) * point.y + (l_xz + l_wy) * point.z,
                (l_xy + l_wz) * point.x + (1f - (l_xx + l_zz)) * point.y + (l_yz - l_wx) * point.z,
                (l_xz - l_wy) * point.x + (l_yz + l_wx) * point.y + (1f - (l_xx + l_yy)) * point.z);
        }

        private static float MakePositive(float in_degrees)
        {
            // Adding zero turns -0 into 0, so angles print as Unity's do.
            float l_degrees = in_degrees % 360f + 0f;
            if (l_degrees < 0f)
            {
                l_degrees += 360f;
            }
            if (l_degrees > 359.9999f)
            {
                l_degrees = 0f;
            }
            return l_degrees;
        }

        /// <summary>
        /// No == or != is defined here, while Unity's == counts rotations as equal when their dot
        /// product is close to 1; this Equals compares each component exactly, as Unity's Equals
        /// does.
        /// </summary>
        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
