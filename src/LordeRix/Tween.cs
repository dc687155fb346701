using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// Moves a value from a start value to an end value while an x (usually time) runs from
    /// startX to endX, along an easing curve. x is fed either as a delta (UpdateWithDeltaX) or as
    /// an absolute position (UpdateWithAbsX); before startX the value stays at the start value.
    /// A loop count of -1 repeats forever. Subclasses only supply the interpolation for their T.
    /// </summary>
    public abstract class Tween<T>
    {
        /// <summary>
        /// An uninitialised tween: IsInitialised and IsFinished are false until Initialise.
        /// </summary>
        public Tween()
        {
        }

        public Tween(float in_startX, float in_endX, T in_startValue, T in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
        {
            Initialise(in_startX, in_endX, in_startValue, in_endValue, in_easingType, in_easingOption, in_loops);
        }

        /// <summary>
        /// Restarts the tween at in_startX with the given range, values and curve.
        /// </summary>
        public void Initialise(float in_startX, float in_endX, T in_startValue, T in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
        {
            m_startX = in_startX;
            m_endX = in_endX;
            m_startValue = in_startValue;
            m_endValue = in_endValue;
            m_easingType = in_easingType;
            m_easingOption = in_easingOption;
            m_loops = in_loops;
            m_isInitialised = true;

            UpdateWithAbsX(in_startX);
        }

        /// <summary>
        /// Advances x by in_deltaX and returns the new value.
        /// </summary>
        public T UpdateWithDeltaX(float in_deltaX)
        {
            return UpdateWithAbsX(m_currentX + in_deltaX);
        }

        /// <summary>
        /// Moves x to in_x and returns the new value. Moving x back before the end makes a
        /// finished tween run again, which is how callers restart a tween.
        /// </summary>
        public T UpdateWithAbsX(float in_x)
        {
            m_currentX = in_x;
            if (!m_isInitialised)
            {
                return m_value;
            }

            // Progress counts in legs: a NORMAL loop is one leg from start to end, a PINGPONG loop
            // is two legs, there and back.
            int legsPerLoop = (m_easingOption == EasingOption.PINGPONG) ? 2 : 1;
            float span = m_endX - m_startX;
            float progress;
            if (span > 0.0f)
            {
                progress = Mathf.Max(0.0f, (in_x - m_startX) / span);
            }
            else
            {
                // An empty range is done as soon as x reaches it.
                progress = (in_x >= m_startX) ? float.MaxValue : 0.0f;
            }

            float t;
            if (m_loops >= 0 && progress >= (float)Mathf.Max(1, m_loops) * legsPerLoop)
            {
                m_isFinished = true;
                t = (legsPerLoop == 2) ? 0.0f : 1.0f;
            }
            else
            {
                m_isFinished = false;
                if (progress == float.MaxValue)
                {
                    t = 1.0f;
                }
                else
                {
                    float cycle = progress % legsPerLoop;
                    t = (cycle <= 1.0f) ? cycle : 2.0f - cycle;
                }
            }

            m_value = Lerp(m_startValue, m_endValue, EasingCurves.GetValue(m_easingType, t));
            return m_value;
        }

        public T GetValue()
        {
            return m_value;
        }

        public T GetEndValue()
        {
            return m_endValue;
        }

        public bool IsFinished()
        {
            return m_isFinished;
        }

        public bool IsInitialised()
        {
            return m_isInitialised;
        }

        /// <summary>
        /// Interpolates without clamping in_t, so back and elastic curves can overshoot.
        /// </summary>
        protected abstract T Lerp(T in_from, T in_to, float in_t);

        private float m_startX;
        private float m_endX;
        private float m_currentX;
        private T m_startValue;
        private T m_endValue;
        private T m_value;
        private EasingType m_easingType = EasingType.LINEAR;
        private EasingOption m_easingOption = EasingOption.NORMAL;
        private int m_loops = 1;
        private bool m_isInitialised;
        private bool m_isFinished;
    }

    /// <summary>
    /// A tween of a float.
    /// </summary>
    public class FloatTween : Tween<float>
    {
        public FloatTween()
        {
        }

        public FloatTween(float in_startX, float in_endX, float in_startValue, float in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
            : base(in_startX, in_endX, in_startValue, in_endValue, in_easingType, in_easingOption, in_loops)
        {
        }

        protected override float Lerp(float in_from, float in_to, float in_t)
        {
            return Mathf.LerpUnclamped(in_from, in_to, in_t);
        }
    }

    /// <summary>
    /// A tween of a Vector2.
    /// </summary>
    public class Vector2Tween : Tween<Vector2>
    {
        public Vector2Tween()
        {
        }

        public Vector2Tween(float in_startX, float in_endX, Vector2 in_startValue, Vector2 in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
            : base(in_startX, in_endX, in_startValue, in_endValue, in_easingType, in_easingOption, in_loops)
        {
        }

        protected override Vector2 Lerp(Vector2 in_from, Vector2 in_to, float in_t)
        {
            return Vector2.LerpUnclamped(in_from, in_to, in_t);
        }
    }

    /// <summary>
    /// A tween of a Vector3.
    /// </summary>
    public class Vector3Tween : Tween<Vector3>
    {
        public Vector3Tween()
        {
        }

        public Vector3Tween(float in_startX, float in_endX, Vector3 in_startValue, Vector3 in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
            : base(in_startX, in_endX, in_startValue, in_endValue, in_easingType, in_easingOption, in_loops)
        {
        }

        protected override Vector3 Lerp(Vector3 in_from, Vector3 in_to, float in_t)
        {
            return Vector3.LerpUnclamped(in_from, in_to, in_t);
        }
    }

    /// <summary>
    /// A tween of a Color, channel by channel.
    /// </summary>
    public class ColorTween : Tween<Color>
    {
        public ColorTween()
        {
        }

        public ColorTween(float in_startX, float in_endX, Color in_startValue, Color in_endValue, EasingType in_easingType = EasingType.LINEAR, EasingOption in_easingOption = EasingOption.NORMAL, int in_loops = 1)
            : base(in_startX, in_endX, in_startValue, in_endValue, in_easingType, in_easingOption, in_loops)
        {
        }

        protected override Color Lerp(Color in_from, Color in_to, float in_t)
        {
            return Color.LerpUnclamped(in_from, in_to, in_t);
        }
    }
}
