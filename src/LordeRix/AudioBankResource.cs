/*
 * Reads an audio bank from a JSON asset named by the identifier and exposes it together with that
 * identifier. The bank is an array of per-sound settings, and AudioMetaData is the shape each JSON
 * entry is parsed into.
 */
using UnityEngine;

namespace LordeRix
{
    public class AudioBankResource
    {
        /// <summary>
        /// Every field has a public getter and setter, and the constructor takes no parameters,
        /// which is the shape a JSON deserializer needs to fill it. Fields missing from the JSON
        /// keep their defaults: Volume 1, MaxNumberInstances 0, Looping false.
        /// </summary>
        public class AudioMetaData
        {
            private string m_id;
            private string[] m_paths;
            private AudioClipData.PitchMode m_pitchMode;
            private bool m_looping;
            private AudioChannels m_channel;
            private int m_maxNumberInstances;
            private float m_volume = 1;

            public AudioMetaData()
            { }

            public string Id
            {
                get { return m_id; }
                set { m_id = value; }
            }

            public int MaxNumberInstances
            {
                get { return m_maxNumberInstances; }
                set { m_maxNumberInstances = value; }
            }

            public string[] ResourcePaths
            {
                get { return m_paths; }
                set { m_paths = value; }
            }

            public AudioClipData.PitchMode PitchMode
            {
                get { return m_pitchMode; }
                set { m_pitchMode = value; }
            }

            public bool Looping
            {
                get { return m_looping; }
                set { m_looping = value; }
            }

            public AudioChannels Channel
            {
                get { return m_channel; }
                set { m_channel = value; }
            }

            public float Volume
            {
                get { return m_volume; }
                set { m_volume = value; }
            }
        }

        private struct BankMetaData
        {
            private int m_version;
            private AudioMetaData[] m_bank;

            public int Version
            {
                get { return m_version; }
                set { m_version = value; }
            }

            public AudioMetaData[] Bank
            {
                get { return m_bank; }
                set { m_bank = value; }
            }
        }

        private const int k_supportedVersion = 1;

        private AudioMetaData[] m_audioData;
        private string m_audioBankIdentifier = string.Empty;

        public AudioBankResource(string in_identifier)
        {
            // The identifier is both the asset handed to the JSON parser and the name returned by
            // GetAudioBankIdentifier.
            AudioMetaData[] audioData = JsonUtils.ParseJsonFileFromAsset<AudioMetaData[]>(in_identifier);
            m_audioData = audioData;
            m_audioBankIdentifier = in_identifier;
        }
        
        public AudioMetaData[] GetAudioData()
        {
            // Returns the stored array itself, so a caller that changes its entries changes them
            // for every other caller too.
            return m_audioData;
        }

        public string GetAudioBankIdentifier()
        {
            return m_audioBankIdentifier;
        }
    }
}
