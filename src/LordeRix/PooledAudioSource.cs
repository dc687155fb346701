/*
 * Wraps one AudioSource so it can live in a channel pool. AssignAudioSource supplies the source;
 * Play configures and starts it, and OnPooledItemReset stops it and deactivates its object when it
 * is returned. Every member does nothing, or returns 0 or false, while no source is assigned.
 */
using UnityEngine;

namespace LordeRix {
    public class PooledAudioSource : PooledItem {
        private AudioSource m_audioSource = null;

        public PooledAudioSource() {
        }

        public void AssignAudioSource(AudioSource in_audioSource) {
            m_audioSource = in_audioSource;
        }

        /// <summary>
        /// Activates the object, applies the clip settings, then starts playback and seeks to
        /// in_samples.
        /// </summary>
        public void Play(AudioClip in_audioClip, bool in_is3D, Vector3 in_position, float in_volume, bool in_isLooped, float in_pitch, int in_samples) {
            if(m_audioSource != null) {
                m_audioSource.gameObject.SetActive(true);
                m_audioSource.gameObject.transform.position = in_position;
                m_audioSource.clip = in_audioClip;
                m_audioSource.volume = in_volume;
                m_audioSource.loop = in_isLooped;
                m_audioSource.pitch = in_pitch;
                // 3D sounds are fully spatialized (1) and 2D sounds are not at all (0).
                m_audioSource.spatialBlend = in_is3D ? 1.0f : 0.0f;
                m_audioSource.Play();
                // The seek applies only when in_samples falls inside the clip. Example: for a
                // 44100-sample clip, a request for 50000 plays from the start instead.
                if(m_audioSource.clip.samples > in_samples) {
                    m_audioSource.timeSamples = in_samples;
                }
            }
        }

        public float GetVolume() {
            float volume = 0.0f;
            if(m_audioSource != null) {
                volume = m_audioSource.volume;
            }
            return volume;
        }

        public void SetVolume(float in_volume) {
            if(m_audioSource != null) {
                m_audioSource.volume = in_volume;
            }
        }

        public void SetPosition(Vector3 in_position) {
            if(m_audioSource != null) {
                m_audioSource.gameObject.transform.position = in_position;
            }
        }

        public bool IsPlaying() {
            bool isPlaying = false;
            if(m_audioSource != null) {
                isPlaying = m_audioSource.isPlaying;
            }
            return isPlaying;
        }

        public int GetTimeSample() {
            int timeSample = 0;
            if(m_audioSource != null) {
                timeSample = m_audioSource.timeSamples;
            }
            return timeSample;
        }

        /// <summary>
        /// Leaves the source stopped, empty, silent and inactive at the origin. Play sets every one
        /// of these values again before the next use.
        /// </summary>
        public sealed override void OnPooledItemReset() {
            if(m_audioSource != null) {
                m_audioSource.Stop();
                m_audioSource.clip = null;
                m_audioSource.volume = 0.0f;
                m_audioSource.loop = false;
                m_audioSource.pitch = 0.0f;
                m_audioSource.gameObject.transform.position = Vector3.zero;
                m_audioSource.gameObject.SetActive(false);
            }
        }
    }
}
