namespace LordeRix
{
    /// <summary>
    /// Shadows UnityEngine.Time within this namespace, adding the per-channel frame time (see
    /// TimeChannel). The APP channel does not tick until the framework is up, that is until the
    /// global director is ready; the game channels tick from the first frame.
    /// </summary>
    public static class Time
    {
        public static float time
        {
            get
            {
                return UnityEngine.Time.time;
            }
        }

        public static float unscaledTime
        {
            get
            {
                return UnityEngine.Time.unscaledTime;
            }
        }

        public static float realtimeSinceStartup
        {
            get
            {
                return UnityEngine.Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// The time the last frame took on the given channel: GAME follows the engine's time
        /// scale, APP and GAME_UNSCALED do not.
        /// </summary>
        public static float getDeltaTime(TimeChannel in_channel)
        {
            switch (in_channel)
            {
                case TimeChannel.APP:
                    return GlobalDirector.IsGlobalDirectorReady() ? UnityEngine.Time.unscaledDeltaTime : 0.0f;
                case TimeChannel.GAME_UNSCALED:
                    return UnityEngine.Time.unscaledDeltaTime;
                default:
                    return UnityEngine.Time.deltaTime;
            }
        }
    }
}
