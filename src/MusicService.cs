/*
 * Plays one music track at a time through the audio service and remembers the current track's ID
 * and sound instance. Asking for the track that is already playing does nothing. A new track
 * starts and, if one was playing, crossfades from it over three seconds. StopAllMusic stops the
 * current instance and forgets it.
 */
using System;
using UnityEngine;

using LordeRix;

public class MusicService : Service
{
    private AudioService m_audioService = null;
    MusicTrack m_currentTrack;

    public override void OnCompleteInitialisation()
    {
        m_audioService = GlobalDirector.Service<AudioService>();
    }

    public void PlayMusic(string in_trackID)
    {
        if (m_currentTrack != null && m_currentTrack.TrackID == in_trackID)
        {
            return;
        }

        int newTrackInstanceID = m_audioService.Play2DSound(in_trackID);

        // int.MinValue from Play2DSound is treated as failure; in that case the current track is
        // kept unchanged.
        if (newTrackInstanceID != int.MinValue)
        {
            if (m_currentTrack != null)
            {
                float fadeInTime = 3f;

                m_audioService.CrossFade(m_currentTrack.InstanceID , newTrackInstanceID , fadeInTime , -1f);
            }

            m_currentTrack = new MusicTrack(in_trackID , newTrackInstanceID);
        }

    }

    public void StopAllMusic()
    {
        if (m_currentTrack != null)
        {
            m_audioService.StopSound(m_currentTrack.InstanceID);
            m_currentTrack = null;
        }
    }

    /// <summary>
    /// Pairs a track ID with its sound instance. The default InstanceID equals the failure value
    /// from Play2DSound.
    /// </summary>
    class MusicTrack
    {
        public string TrackID = String.Empty;
        public int InstanceID = Int32.MinValue;

        public MusicTrack(string trackID , int instanceID)
        {

            TrackID = trackID;
            InstanceID = instanceID;
        }
    }
}
