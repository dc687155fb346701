using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// Which tagged resources this device loads: the resource level (from device memory and screen
    /// size, per ExtendedTaggedResources) and the language.
    /// </summary>
    public class ResourceLevelSettings
    {
        public static ResourceLevelSettings GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new ResourceLevelSettings();
            }
            return s_instance;
        }

        private ResourceLevelSettings()
        {
            MaxResourceLevelForMemory = FindLevel(ExtendedTaggedResources.k_taggedResourceLevelMemory, SystemInfo.systemMemorySize);
            ExtendedTaggedResources.Levels resolutionLevel = FindLevel(ExtendedTaggedResources.k_taggedResourceLevelResolution, Screen.width * Screen.height);

            // Resources are loaded at the lower of the two levels.
            ExtendedTaggedResources.Levels level = (resolutionLevel < MaxResourceLevelForMemory) ? resolutionLevel : MaxResourceLevelForMemory;
            ResourceTag = ExtendedTaggedResources.TagForLevel(level);
        }

        /// <summary>
        /// The highest level the device memory allows.
        /// </summary>
        public ExtendedTaggedResources.Levels MaxResourceLevelForMemory { get; private set; }

        /// <summary>
        /// The tag of the level resources load at, for example "High".
        /// </summary>
        public string ResourceTag { get; private set; }

        /// <summary>
        /// The language key resources load in, for example "English".
        /// </summary>
        public string Language
        {
            get { return m_language; }
        }

        public void SetLanguage(string in_language)
        {
            m_language = in_language;
        }

        /// <summary>
        /// The first level whose limit in_value does not pass. The last limit is int.MaxValue,
        /// so there always is one.
        /// </summary>
        private static ExtendedTaggedResources.Levels FindLevel(int[] in_limits, int in_value)
        {
            for (int i = 0; i < (int)ExtendedTaggedResources.Levels.COUNT; ++i)
            {
                if (in_value <= in_limits[i])
                {
                    return (ExtendedTaggedResources.Levels)i;
                }
            }
            return ExtendedTaggedResources.Levels.COUNT - 1;
        }

        private static ResourceLevelSettings s_instance;

        private string m_language = ExtendedTaggedResources.k_defaultLanguageTag;
    }
}
