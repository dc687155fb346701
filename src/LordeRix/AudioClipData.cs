/*
 * Holds the runtime state of one sound: its clips, channel, play and pitch settings, and counters
 * for playing instances and last play. It also tracks the set of audio bank identifiers that
 * reference it. GetRandomClip picks a clip variant, and GetNumberReferences reports how many
 * distinct banks still hold the entry.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LordeRix
{
    public class AudioClipData
    {
        public enum PitchMode : int
        {
            UNCHANGED = 0,
            SMALL_VARIANCE = 1,
            LARGE_VARIANCE = 2,
        }

        public string[] m_audioClipPaths;
        public AudioClip[] m_audioClip;
        public AudioChannels m_channel;
        public AudioService.AudioPlayMode m_playMode;
        public PitchMode m_pitchMode;

        /// <summary>
        /// This is a set, so adding the same bank twice counts once and removing an absent bank
        /// does nothing.
        /// </summary>
        private HashSet<string> m_bankReferences;

        public float m_lastPlayedTime;
        public int m_lastSelectionIndex;

        public int m_currentPlayingInstances;

        public float m_baseVolume = 1.0f;
        public int m_maxPlayingInstances = 1;

        public AudioClipData(string[] in_audioClipPaths, AudioClip[] in_clips, string in_audioBank, int in_maxNumberInstances, AudioChannels in_channel, AudioService.AudioPlayMode in_playMode, PitchMode in_pitchMode, float in_baseVolume)
        {
            m_audioClipPaths = in_audioClipPaths;

            m_audioClip = in_clips;
            m_channel = in_channel;
            m_playMode = in_playMode;
            m_pitchMode = in_pitchMode;
            m_baseVolume = in_baseVolume;

            m_bankReferences = new HashSet<string> { in_audioBank };
            m_maxPlayingInstances = in_maxNumberInstances;

            m_lastPlayedTime = 0;
            m_lastSelectionIndex = 0;

            m_currentPlayingInstances = 0;
        }

        public void AddBankReference(string in_identifier)
        {
            m_bankReferences.Add(in_identifier);
        }

        public void RemoveReference(string in_identifier)
        {
            m_bankReferences.Remove(in_identifier);
        }

        public AudioClip GetRandomClip()
        {
            // The integer Random.Range excludes its upper bound, so the index falls in
            // 0..Length-1. With an empty clip array, index 0 is out of range.
            int randomIndex = Random.Range(0, m_audioClip.Length);
            // Avoids repeating the last pick when there is more than one clip. With 3 clips and a
            // last pick of 2, a roll of 2 becomes 3 and wraps to 0. Because m_lastSelectionIndex
            // starts at 0, the first pick from several clips is never index 0.
            if (m_audioClip.Length > 1 && m_lastSelectionIndex == randomIndex)
            {
                randomIndex++;
                if (randomIndex >= m_audioClip.Length)
                {
                    randomIndex = 0;
                }
            }
            m_lastSelectionIndex = randomIndex;
            return m_audioClip[randomIndex];
        }

        public int GetNumberReferences()
        {
            return m_bankReferences.Count;
        }

        public bool HasBankReference(string in_identifier)
        {
            return m_bankReferences.Contains(in_identifier);
        }
    }
}
