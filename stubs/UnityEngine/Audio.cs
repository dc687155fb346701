// Stand-in for UnityEngine (Unity engine): AudioClip, AudioSource and Microphone. Nothing is heard; clips keep their samples and sources keep their settings and a play clock.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Sound data: interleaved float samples, channels and a sample rate.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private const int k_placeholderFrequency = 44100;

        private int m_samples;
        private int m_channels;
        private int m_frequency;
        private float[] m_data;

        /// <summary>A silent placeholder with no samples (for Resources loads of sounds that are not in the project).</summary>
        internal AudioClip() : this(string.Empty, 0, 1, k_placeholderFrequency)
        {
        }

        private AudioClip(string in_name, int in_samples, int in_channels, int in_frequency)
        {
            name = in_name;
            m_samples = Math.Max(0, in_samples);
            m_channels = Math.Max(1, in_channels);
            m_frequency = Math.Max(1, in_frequency);
            m_data = new float[m_samples * m_channels];
        }

        /// <summary>A silent clip of lengthSamples samples a channel.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, lengthSamples, channels, frequency);
        }

        /// <summary>Samples a channel.</summary>
        public int samples
        {
            get { return m_samples; }
        }

        public int channels
        {
            get { return m_channels; }
        }

        public int frequency
        {
            get { return m_frequency; }
        }

        /// <summary>Seconds.</summary>
        public float length
        {
            get { return (float)m_samples / m_frequency; }
        }

        /// <summary>Copies interleaved samples from offsetSamples (a sample a channel) into data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0)
            {
                return false;
            }
            int l_start = offsetSamples * m_channels;
            int l_count = Math.Max(0, Math.Min(data.Length, m_data.Length - l_start));
            Array.Copy(m_data, l_start, data, 0, l_count);
            return true;
        }

        /// <summary>Copies interleaved samples from data into the clip at offsetSamples.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0)
            {
                return false;
            }
            int l_start = offsetSamples * m_channels;
            int l_count = Math.Max(0, Math.Min(data.Length, m_data.Length - l_start));
            Array.Copy(data, 0, m_data, l_start, l_count);
            return true;
        }
    }

    /// <summary>
    /// Plays a clip. Nothing is heard; a source counts as playing from Play until its clip has run
    /// its length on the game clock (Time.time, at its pitch), for ever when looping, or until Stop.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_volume = 1f;
        private float m_pitch = 1f;
        private bool m_loop;
        private float m_spatialBlend;
        private bool m_playing;
        private float m_startTime;
        private int m_startSample;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_pitch; }
            set { m_pitch = value; }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public float spatialBlend
        {
            get { return m_spatialBlend; }
            set { m_spatialBlend = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_clip == null)
                {
                    return false;
                }
                return m_loop || PlayedSamples() < m_clip.samples;
            }
        }

        /// <summary>The play position in samples.</summary>
        public int timeSamples
        {
            get
            {
                if (!m_playing || m_clip == null || m_clip.samples <= 0)
                {
                    return m_startSample;
                }
                long l_position = PlayedSamples();
                if (m_loop)
                {
                    return (int)(l_position % m_clip.samples);
                }
                return (int)Math.Min(l_position, m_clip.samples);
            }
            set
            {
                m_startSample = Math.Max(0, value);
                m_startTime = Time.time;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_startSample = 0;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_startSample = 0;
        }

        private long PlayedSamples()
        {
            double l_seconds = Math.Max(0.0, (double)(Time.time - m_startTime)) * Math.Abs(m_pitch);
            return m_startSample + (long)(l_seconds * m_clip.frequency);
        }
    }

    /// <summary>
    /// Recording devices: there are none here.
    /// </summary>
    public static class Microphone
    {
        public static string[] devices
        {
            get { return new string[0]; }
        }

        public static void End(string deviceName)
        {
        }
    }
}
