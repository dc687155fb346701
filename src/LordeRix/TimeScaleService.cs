namespace LordeRix
{
    /// <summary>
    /// Time scaling by prioritised profiles, one scale per TimeChannel. Only the profiles are
    /// declared (CommonTimeProfiles); nothing registers this service or applies a profile.
    /// </summary>
    public class TimeScaleService : Service
    {
        /// <summary>
        /// One time scale per TimeChannel, in channel order, with a priority.
        /// </summary>
        public class TimeProfile
        {
            private readonly int m_priority;
            private readonly float[] m_channelScales;
            private readonly bool m_isExclusive;

            public TimeProfile(int in_priority, float[] in_channelScales, bool in_isExclusive)
            {
                m_priority = in_priority;
                m_channelScales = in_channelScales;
                m_isExclusive = in_isExclusive;
            }
        }

        public TimeScaleService()
        {
        }
    }
}
