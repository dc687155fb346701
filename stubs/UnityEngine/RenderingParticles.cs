// Stand-in for UnityEngine (Unity engine): ParticleSystem. No particles are simulated; the settings made on it are kept.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A particle emitter. Play/Stop set isPlaying; Emit makes no particles, so particleCount
    /// stays 0 (nothing is simulated or drawn).
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        private bool m_isPlaying;
        private bool m_emissionEnabled = true;
        private Color m_startColor = Color.white;
        private float m_startLifetime = 5f;
        private float m_startRotation;

        /// <summary>The emission settings; a view on this system, so changes made through a copy stick.</summary>
        public struct EmissionModule
        {
            private ParticleSystem m_system;

            internal EmissionModule(ParticleSystem in_system)
            {
                m_system = in_system;
            }

            public bool enabled
            {
                get { return m_system != null && m_system.m_emissionEnabled; }
                set
                {
                    if (m_system != null)
                    {
                        m_system.m_emissionEnabled = value;
                    }
                }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        public int particleCount
        {
            get { return 0; }
        }

        public Color startColor
        {
            get { return m_startColor; }
            set { m_startColor = value; }
        }

        public float startLifetime
        {
            get { return m_startLifetime; }
            set { m_startLifetime = value; }
        }

        /// <summary>The start rotation in radians, as the legacy Unity property.</summary>
        public float startRotation
        {
            get { return m_startRotation; }
            set { m_startRotation = value; }
        }

        public void Play()
        {
            m_isPlaying = true;
        }

        public void Stop()
        {
            m_isPlaying = false;
        }

        /// <summary>Makes no particles here (none are simulated).</summary>
        public void Emit(int count)
        {
        }
    }
}
