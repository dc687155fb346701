using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The easing curves a tween can follow. Fields of this type are serialized, so members are
    /// only ever added before COUNT, never reordered.
    /// </summary>
    public enum EasingType
    {
        LINEAR,
        QUAD_EASE_IN,
        QUAD_EASE_OUT,
        QUAD_EASE_INOUT,
        BACK_EASE_IN,
        BACK_EASE_OUT,
        BACK_EASE_INOUT,
        ELASTIC_EASE_OUT,

        COUNT
    }

    /// <summary>
    /// NORMAL runs from the start value to the end value once per loop. PINGPONG runs there and
    /// back once per loop, each way taking the tween's whole x range.
    /// </summary>
    public enum EasingOption
    {
        NORMAL,
        PINGPONG,

        COUNT
    }

    /// <summary>
    /// The easing functions. Each maps t in [0, 1] to an eased fraction with f(0) = 0 and
    /// f(1) = 1; the back and elastic curves leave [0, 1] in between.
    /// </summary>
    public static class EasingCurves
    {
        /// <summary>
        /// Returns the eased fraction for in_t. COUNT and unknown types are linear.
        /// </summary>
        public static float GetValue(EasingType in_easingType, float in_t)
        {
            switch (in_easingType)
            {
                case EasingType.QUAD_EASE_IN:
                    return in_t * in_t;

                case EasingType.QUAD_EASE_OUT:
                    return in_t * (2.0f - in_t);

                case EasingType.QUAD_EASE_INOUT:
                    if (in_t < 0.5f)
                    {
                        return 2.0f * in_t * in_t;
                    }
                    return -1.0f + (4.0f - 2.0f * in_t) * in_t;

                case EasingType.BACK_EASE_IN:
                    return in_t * in_t * ((k_backOvershoot + 1.0f) * in_t - k_backOvershoot);

                case EasingType.BACK_EASE_OUT:
                {
                    float u = in_t - 1.0f;
                    return u * u * ((k_backOvershoot + 1.0f) * u + k_backOvershoot) + 1.0f;
                }

                case EasingType.BACK_EASE_INOUT:
                {
                    // The overshoot is scaled so each half overshoots by the same 10% as the
                    // one-way curves.
                    float s = k_backOvershoot * k_backInOutScale;
                    float u = in_t * 2.0f;
                    if (u < 1.0f)
                    {
                        return 0.5f * (u * u * ((s + 1.0f) * u - s));
                    }
                    u -= 2.0f;
                    return 0.5f * (u * u * ((s + 1.0f) * u + s) + 2.0f);
                }

                case EasingType.ELASTIC_EASE_OUT:
                {
                    if (in_t <= 0.0f)
                    {
                        return 0.0f;
                    }
                    if (in_t >= 1.0f)
                    {
                        return 1.0f;
                    }
                    float s = k_elasticPeriod / 4.0f;
                    return Mathf.Pow(2.0f, -10.0f * in_t) * Mathf.Sin((in_t - s) * (2.0f * Mathf.PI) / k_elasticPeriod) + 1.0f;
                }

                default:
                    return in_t;
            }
        }

        private const float k_backOvershoot = 1.70158f;
        private const float k_backInOutScale = 1.525f;
        private const float k_elasticPeriod = 0.3f;
    }
}
