/*
 * Creates the pool of audio sources for one channel, sized by the channel's limit, and keeps the
 * channel's volume for playback.
 */
using UnityEngine;

namespace LordeRix
{
    public class AudioChannelData
    {
        public Pool<PooledAudioSource> m_audioPool;
        public float m_channelVolume;

        private Transform m_parentNode;
        private GameObject m_prefabInstance;

        public AudioChannelData(AudioChannels in_channel, Transform in_parentNode, GameObject in_audioSourcePrefab)
        {
            m_parentNode = in_parentNode;
            m_prefabInstance = in_audioSourcePrefab;

            m_channelVolume = in_channel.GetVolume();
            // AudioSourceCreation reads the prefab and parent set above. Both are nulled right
            // after, so the callback can only succeed while the pool calls it inside this
            // constructor.
            m_audioPool = new Pool<PooledAudioSource>(in_channel.ToString(), in_channel.GetLimit(), false, AudioSourceCreation, false);

            m_parentNode = null;
            m_prefabInstance = null;
        }

        private void AudioSourceCreation(PooledAudioSource in_pooledItem, int in_index)
        {
            // The prefab needs an AudioSource component. Clones are named after the prefab plus
            // the pool index, e.g. "Source_2", and placed at the world origin under the parent.
            GameObject instance = GameObject.Instantiate(m_prefabInstance);
            instance.name = string.Format("{0}_{1}", m_prefabInstance.name, in_index);
            instance.transform.SetParent(m_parentNode);
            instance.transform.position = Vector3.zero;
            in_pooledItem.AssignAudioSource(instance.GetComponent<AudioSource>());
        }

        public void ResetAudioChannel()
        {
            m_audioPool.PoolReset();
            // The volume stays at 0, not the channel's configured value, until m_channelVolume is
            // set again.
            m_channelVolume = 0;
        }
    }
}
