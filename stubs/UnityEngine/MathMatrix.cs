// Stand-in for UnityEngine (Unity engine): the Matrix4x4 transform matrix.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 4x4 matrix (row, column), applied to column vectors as Unity does.
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00;
        public float m10;
        public float m20;
        public float m30;
        public float m01;
        public float m11;
        public float m21;
        public float m31;
        public float m02;
        public float m12;
        public float m22;
        public float m32;
        public float m03;
        public float m13;
        public float m23;
        public float m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 l_matrix = new Matrix4x4();
                l_matrix.m00 = 1f;
                l_matrix.m11 = 1f;
                l_matrix.m22 = 1f;
                l_matrix.m33 = 1f;
                return l_matrix;
            }
        }

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        /// <summary>The element at a column-major index, as Unity numbers them.</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        /// <summary>The inverse (the zero matrix when there is none).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                float[] l_m = new float[16];
                for (int i = 0; i < 16; i++)
                {
                    l_m[i] = this[i / 4, i % 4];
                }
                float[] l_inv = new float[16];
                // Cofactors of the row-major array l_m (index = row * 4 + column).
                l_inv[0] = l_m[5] * l_m[10] * l_m[15] - l_m[5] * l_m[11] * l_m[14] - l_m[9] * l_m[6] * l_m[15] + l_m[9] * l_m[7] * l_m[14] + l_m[13] * l_m[6] * l_m[11] - l_m[13] * l_m[7] * l_m[10];
                l_inv[4] = -l_m[4] * l_m[10] * l_m[15] + l_m[4] * l_m[11] * l_m[14] + l_m[8] * l_m[6] * l_m[15] - l_m[8] * l_m[7] * l_m[14] - l_m[12] * l_m[6] * l_m[11] + l_m[12] * l_m[7] * l_m[10];
                l_inv[8] = l_m[4] * l_m[9] * l_m[15] - l_m[4] * l_m[11] * l_m[13] - l_m[8] * l_m[5] * l_m[15] + l_m[8] * l_m[7] * l_m[13] + l_m[12] * l_m[5] * l_m[11] - l_m[12] * l_m[7] * l_m[9];
                l_inv[12] = -l_m[4] * l_m[9] * l_m[14] + l_m[4] * l_m[10] * l_m[13] + l_m[8] * l_m[5] * l_m[14] - l_m[8] * l_m[6] * l_m[13] - l_m[12] * l_m[5] * l_m[10] + l_m[12] * l_m[6] * l_m[9];
                l_inv[1] = -l_m[1] * l_m[10] * l_m[15] + l_m[1] * l_m[11] * l_m[14] + l_m[9] * l_m[2] * l_m[15] - l_m[9] * l_m[3] * l_m[14] - l_m[13] * l_m[2] * l_m[11] + l_m[13] * l_m[3] * l_m[10];
                l_inv[5] = l_m[0] * l_m[10] * l_m[15] - l_m[0] * l_m[11] * l_m[14] - l_m[8] * l_m[2] * l_m[15] + l_m[8] * l_m[3] * l_m[14] + l_m[12] * l_m[2] * l_m[11] - l_m[12] * l_m[3] * l_m[10];
                l_inv[9] = -l_m[0] * l_m[9] * l_m[15] + l_m[0] * l_m[11] * l_m[13] + l_m[8] * l_m[1] * l_m[15] - l_m[8] * l_m[3] * l_m[13] - l_m[12] * l_m[1] * l_m[11] + l_m[12] * l_m[3] * l_m[9];
                l_inv[13] = l_m[0] * l_m[9] * l_m[14] - l_m[0] * l_m[10] * l_m[13] - l_m[8] * l_m[1] * l_m[14] + l_m[8] * l_m[2] * l_m[13] + l_m[12] * l_m[1] * l_m[10] - l_m[12] * l_m[2] * l_m[9];
                l_inv[2] = l_m[1] * l_m[6] * l_m[15] - l_m[1] * l_m[7] * l_m[14] - l_m[5] * l_m[2] * l_m[15] + l_m[5] * l_m[3] * l_m[14] + l_m[13] * l_m[2] * l_m[7] - l_m[13] * l_m[3] * l_m[6];
                l_inv[6] = -l_m[0] * l_m[6] * l_m[15] + l_m[0] * l_m[7] * l_m[14] + l_m[4] * l_m[2] * l_m[15] - l_m[4] * l_m[3] * l_m[14] - l_m[12] * l_m[2] * l_m[7] + l_m[12] * l_m[3] * l_m[6];
                l_inv[10] = l_m[0] * l_m[5] * l_m[15] - l_m[0] * l_m[7] * l_m[13] - l_m[4] * l_m[1] * l_m[15] + l_m[4] * l_m[3] * l_m[13] + l_m[12] * l_m[1] * l_m[7] - l_m[12] * l_m[3] * l_m[5];
                l_inv[14] = -l_m[0] * l_m[5] * l_m[14] + l_m[0] * l_m[6] * l_m[13] + l_m[4] * l_m[1] * l_m[14] - l_m[4] * l_m[2] * l_m[13] - l_m[12] * l_m[1] * l_m[6] + l_m[12] * l_m[2] * l_m[5];
                l_inv[3] = -l_m[1] * l_m[6] * l_m[11] + l_m[1] * l_m[7] * l_m[10] + l_m[5] * l_m[2] * l_m[11] - l_m[5] * l_m[3] * l_m[10] - l_m[9] * l_m[2] * l_m[7] + l_m[9] * l_m[3] * l_m[6];
                l_inv[7] = l_m[0] * l_m[6] * l_m[11] - l_m[0] * l_m[7] * l_m[10] - l_m[4] * l_m[2] * l_m[11] + l_m[4] * l_m[3] * l_m[10] + l_m[8] * l_m[2] * l_m[7] - l_m[8] * l_m[3] * l_m[6];
                l_inv[11] = -l_m[0] * l_m[5] * l_m[11] + l_m[0] * l_m[7] * l_m[9] + l_m[4] * l_m[1] * l_m[11] - l_m[4] * l_m[3] * l_m[9] - l_m[8] * l_m[1] * l_m[7] + l_m[8] * l_m[3] * l_m[5];
                l_inv[15] = l_m[0] * l_m[5] * l_m[10] - l_m[0] * l_m[6] * l_m[9] - l_m[4] * l_m[1] * l_m[10] + l_m[4] * l_m[2] * l_m[9] + l_m[8] * l_m[1] * l_m[6] - l_m[8] * l_m[2] * l_m[5];

                float l_det = l_m[0] * l_inv[0] + l_m[1] * l_inv[4] + l_m[2] * l_inv[8] + l_m[3] * l_inv[12];
                Matrix4x4 l_result = new Matrix4x4();
                if (l_det == 0f)
                {
                    return l_result;
                }
                float l_invDet = 1f / l_det;
                for (int i = 0; i < 16; i++)
                {
                    l_result[i / 4, i % 4] = l_inv[i] * l_invDet;
                }
                return l_result;
            }
        }

        /// <summary>Translation, then rotation, then scale (applied to a point: scale first).</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 l_right = q * new Vector3(s.x, 0f, 0f);
            Vector3 l_up = q * new Vector3(0f, s.y, 0f);
            Vector3 l_forward = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 l_matrix = new Matrix4x4();
            l_matrix.m00 = l_right.x;
            l_matrix.m10 = l_right.y;
            l_matrix.m20 = l_right.z;
            l_matrix.m01 = l_up.x;
            l_matrix.m11 = l_up.y;
            l_matrix.m21 = l_up.z;
            l_matrix.m02 = l_forward.x;
            l_matrix.m12 = l_forward.y;
            l_matrix.m22 = l_forward.z;
            l_matrix.m03 = pos.x;
            l_matrix.m13 = pos.y;
            l_matrix.m23 = pos.z;
            l_matrix.m33 = 1f;
            return l_matrix;
        }

        /// <summary>Transforms a point by the upper 3x4 part (no projection).</summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        /// <summary>Transforms a point, with the projective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector3 l_result = MultiplyPoint3x4(point);
            float l_w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            // A w of exactly 0 or 1 leaves the point undivided in this stub, while Unity always
            // multiplies by 1 / w, so a w of 0 there gives infinite or NaN components instead of
            // the plain 3x4 result.
            if (l_w != 0f && l_w != 1f)
            {
                l_result = l_result / l_w;
            }
            return l_result;
        }

        /// <summary>Transforms a direction (no translation).</summary>
        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 l_result = new Matrix4x4();
            for (int l_row = 0; l_row < 4; l_row++)
            {
                for (int l_column = 0; l_column < 4; l_column++)
                {
                    l_result[l_row, l_column] =
                        lhs[l_row, 0] * rhs[0, l_column] +
                        lhs[l_row, 1] * rhs[1, l_column] +
                        lhs[l_row, 2] * rhs[2, l_column] +
                        lhs[l_row, 3] * rhs[3, l_column];
                }
            }
            return l_result;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
        {
            return new Vector4(
                lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
                lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
                lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
                lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
        }

        /// <summary>
        /// This stub defines no == or != for matrices, while Unity's compare the four columns
        /// approximately; this Equals compares each element exactly, as Unity's Equals does.
        /// </summary>
        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object other)
        {
            return other is Matrix4x4 && Equals((Matrix4x4)other);
        }

        /// <summary>
        /// The hash here mixes the sixteen elements one by one, unlike Unity, which combines the
        /// hashes of the four columns, so hash values differ from Unity's.
        /// </summary>
        public override int GetHashCode()
        {
            int l_hash = 17;
            for (int i = 0; i < 16; i++)
            {
                l_hash = l_hash * 31 + this[i].GetHashCode();
            }
            return l_hash;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
                m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
        }
    }
}
