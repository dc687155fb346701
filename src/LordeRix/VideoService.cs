using UnityEngine;

namespace LordeRix 
{
     /// <summary>
     /// <para>Manages and initiates rendering of Movie FX based on the state of the player.<para/>
     /// </summary>
     public class VideoService : Service
    {
        FSM<OnOffFSM> m_fsm = null;

        public VideoService()
        {
            m_fsm = new FSM<OnOffFSM>("VideoService", false);
            m_fsm.AddStateBinding(OnOffFSM.k_on, InitialiseOnState, UpdateONState, false);
            m_fsm.AddStateBinding(OnOffFSM.k_off, InitialiseOffState, null, true);
            m_fsm.Start();
            m_finishTime = 0.0f;
        }

        void InitialiseOnState()
        {
            // Measured in real time, so Time.timeScale does not stretch or shrink the duration,
            // which counts from entering the On state.
            m_finishTime = Time.realtimeSinceStartup + m_duration;
            Handheld.PlayFullScreenMovie(m_videoName, Color.black, m_controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        void InitialiseOffState()
        {

        }

        float m_finishTime = 0.0f;
        float m_duration = 0.0f;
        string m_videoName = string.Empty;
        FullScreenMovieControlMode m_controlMode;
        /// <summary>
        /// Plays a movie full screen for the given duration with the given file name for the Path
        /// </summary>
        public void PlayVideo(string in_path, float in_duration, FullScreenMovieControlMode in_controlMode = FullScreenMovieControlMode.Hidden)
        {
            // InitialiseOnState reads these fields, so they are set before the state change.
            m_duration = in_duration;
            m_videoName = in_path;
            m_controlMode = in_controlMode;
            m_fsm.ExecuteAction(OnOffFSM.k_on);
        }

        void UpdateONState()
        {
            // IsVideoPlaying follows this deadline, not the movie player; calling PlayVideo again
            // resets it.
            if (Time.realtimeSinceStartup >= m_finishTime)
            {
                m_fsm.ExecuteAction(OnOffFSM.k_off);
            }
        }

        /// <summary>
        /// Current state of movie play.
        /// </summary>
        public bool IsVideoPlaying()
        {
            return (m_fsm.GetCurrentState() == OnOffFSM.k_on);
        }

        public override void ServiceUpdate()
        {
            m_fsm.UpdateFSM();
        }
    }
}
