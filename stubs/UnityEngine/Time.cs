// Stand-in for UnityEngine (Unity engine): Time. Every frame lasts a fixed 1/60 s, so runs repeat.
using System;

namespace UnityEngine
{
    /// <summary>The game clocks, advanced by Engine.Frame().</summary>
    public static class Time
    {
        internal const float k_frameTime = 1f / 60f;
        private const float k_defaultFixedDeltaTime = 0.02f;

        internal static double s_time;
        private static double s_unscaledTime;
        private static double s_fixedTime;
        private static int s_frameCount;
        private static float s_timeScale = 1f;
        private static float s_fixedDeltaTime = k_defaultFixedDeltaTime;
        private static bool s_inFixedStep;

        /// <summary>Scaled seconds of the current frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return s_inFixedStep ? s_fixedDeltaTime : k_frameTime * s_timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return k_frameTime; }
        }

        /// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
        public static float time
        {
            get { return (float)s_time; }
        }

        public static float unscaledTime
        {
            get { return (float)s_unscaledTime; }
        }

        /// <summary>Seconds since the start counted in frames (no wall clock, so runs repeat).</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        public static float fixedDeltaTime
        {
            get { return s_fixedDeltaTime; }
            set { s_fixedDeltaTime = Math.Max(0.0001f, value); }
        }

        internal static void BeginFrame()
        {
            s_frameCount++;
            s_time += k_frameTime * s_timeScale;
            s_unscaledTime += k_frameTime;
        }

        /// <summary>True while the fixed clock has a FixedUpdate step to catch up with the game clock.</summary>
        internal static bool NextFixedStep()
        {
            if (s_fixedTime + s_fixedDeltaTime > s_time + 1e-6)
            {
                return false;
            }
            s_fixedTime += s_fixedDeltaTime;
            s_inFixedStep = true;
            return true;
        }

        internal static void EndFixedSteps()
        {
            s_inFixedStep = false;
        }

        internal static void Reset()
        {
            s_time = 0.0;
            s_unscaledTime = 0.0;
            s_fixedTime = 0.0;
            s_frameCount = 0;
            s_timeScale = 1f;
            s_fixedDeltaTime = k_defaultFixedDeltaTime;
            s_inFixedStep = false;
        }
    }
}
