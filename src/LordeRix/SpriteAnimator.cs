/*
 * Plays a sprite-frame animation on a GameObject, writing each frame to its SpriteRenderer and/or
 * UISpriteSetter, whichever are present. Frames are fetched by name from a UI atlas when the
 * object is built. Nothing advances unless the owner calls Update each frame. Update adds up delta
 * time from the chosen time channel and turns it into a frame number, so slow frames skip sprites
 * rather than slow the animation down. Play starts or resumes, Pause freezes, and Stop rewinds and
 * hides.
 */
using UnityEngine;

namespace LordeRix
{
    public class SpriteAnimator
    {
        public enum PlayMode
        {
            ONCE,
            LOOP,
            PING_PONG,
        }

        private GameObject m_gameObject;
        private int m_fps;
        private float m_frameLength;
        private Sprite[] m_frames;
        private PlayMode m_playMode;
        private float m_loopPauseLength;

        private SpriteRenderer m_spriteRenderer;
        private UISpriteSetter m_spriteImageSetter;

        private TimeChannel m_timeChannel = TimeChannel.GAME;

        private float m_frameTimer;
        /// <summary>
        /// Starts at -1 so that frame number 0 counts as new on the first Update and gets drawn.
        /// </summary>
        private int m_frameCounter;
        private int m_loopCount;
        /// <summary>
        /// int.MinValue marks that no delay is pending; Update only counts down while this value is
        /// above zero.
        /// </summary>
        private float m_startDelayTimer = int.MinValue;

        private bool m_isPlaying;

        public SpriteAnimator(
            GameObject in_gameObject, 
            string in_atlasName, 
            string[] in_frames, 
            PlayMode in_playMode,
            TimeChannel in_timeChannel,
            int in_fps )
        {
            m_gameObject = in_gameObject;

            m_frames = new Sprite[in_frames.Length];
            UIAtlasResource atlas = GlobalDirector.Service<TaggedResourceLoadService>().LoadUIAtlas(in_atlasName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            for (int i = 0; i < in_frames.Length; ++i)
            {
                m_frames[i] = atlas.GetSprite(in_frames[i]);
            }

            m_spriteRenderer = m_gameObject.GetComponent<SpriteRenderer>();
            m_spriteImageSetter = m_gameObject.GetComponent<UISpriteSetter>();
            m_playMode = in_playMode;
            m_timeChannel = in_timeChannel;

            m_fps = in_fps;
            // The integer fps goes through float division. An fps of 0 gives an infinite frame
            // length, so frameNum stays 0 and only the first frame is ever shown.
            m_frameLength = 1f / m_fps;

            // Starts stopped, with counters reset and both targets hidden until Play.
            Stop();
        }

        public bool IsPlaying
        {
            get { return m_isPlaying; }
        }

        /// <summary>
        /// Play does not reset the counters, so after Pause it resumes at the same frame. Call Stop
        /// first to restart from frame 0.
        /// </summary>
        public void Play(float in_startDelay, float in_loopPauseLength = 0f)
        {
            m_isPlaying = true;
            m_loopPauseLength = in_loopPauseLength;

            if (in_startDelay != 0f)
            {
                m_startDelayTimer = in_startDelay;
                if (m_spriteRenderer != null)
                {
                    m_spriteRenderer.enabled = false;
                    m_spriteRenderer.sprite = null;
                }
                if (m_spriteImageSetter != null)
                {
                    m_spriteImageSetter.ShowSprite(false);
                }
            }
            else
            {
                if (m_spriteRenderer != null)
                {
                    m_spriteRenderer.enabled = true;
                    // Clears the sprite so nothing stale shows before Update assigns the first
                    // frame.
                    m_spriteRenderer.sprite = null;
                }
                if (m_spriteImageSetter != null)
                {
                    m_spriteImageSetter.ShowSprite(true);
                }
            }
        }

        public void Pause()
        {
            // Only stops time from adding up; the current sprite stays visible.
            m_isPlaying = false;
        }

        public void Stop()
        {
            ResetPlay();
            m_isPlaying = false;

            if(m_spriteRenderer != null)
            {
                m_spriteRenderer.enabled = false;
            }
            if(m_spriteImageSetter != null)
            {
                m_spriteImageSetter.ShowSprite(false);
            }
        }

        private void ResetPlay()
        {
            m_frameTimer = 0;
            m_frameCounter = -1;
            m_loopCount = 0;
        }

        public void Update()
        {
            if (!m_isPlaying)
            {
                return;
            }

            // The delay phase uses up the whole Update call. When the delay ends, the sprite is
            // shown, but the frame timer only starts on the next Update and any leftover time is
            // dropped.
            if (m_startDelayTimer > 0f)
            {
                m_startDelayTimer -= Time.getDeltaTime(m_timeChannel);
                if (m_startDelayTimer <= 0f)
                {
                    m_startDelayTimer = int.MinValue;
                    if (m_spriteRenderer != null)
                    {
                        m_spriteRenderer.enabled = true;
                    }
                    if (m_spriteImageSetter != null)
                    {
                        m_spriteImageSetter.ShowSprite(true);
                    }
                }
            }
            else
            {
                m_frameTimer += Time.getDeltaTime(m_timeChannel);
                int frameNum = Mathf.FloorToInt(m_frameTimer / m_frameLength);

                // Sprites are written only when the frame number changes. For example, at 10 fps a
                // timer of 0.25 gives frameNum 2.
                if (frameNum > m_frameCounter)
                {
                    int playFrame = 0;

                    switch (m_playMode)
                    {
                        case PlayMode.ONCE:
                            // Both operands are ints, so this is integer division. With 4 frames,
                            // frameNum 4 gives a count of 1, which passes m_loopCount 0, so
                            // playback stops after frames 0-3. playFrame stays 0, so frame 0 is
                            // written to the now hidden targets.
                            int onceLoopCount = Mathf.FloorToInt(frameNum / m_frames.Length);
                            if (onceLoopCount > m_loopCount)
                            {
                                Stop();
                            }
                            else
                            {
                                playFrame = frameNum % m_frames.Length;
                                m_frameCounter = frameNum;
                            }
                            break;

                        case PlayMode.LOOP:
                            int loopLoopCount = Mathf.FloorToInt(frameNum / m_frames.Length);
                            // With a pause set, the start of each new cycle arms the delay timer
                            // and rewinds. Frame 0 is written and the targets stay enabled, so
                            // frame 0 shows during the pause. Without a pause, frames wrap by
                            // modulo and m_loopCount tracks the cycle.
                            if (loopLoopCount > m_loopCount && m_loopPauseLength > 0f)
                            {
                                m_startDelayTimer = m_loopPauseLength;
                                ResetPlay();
                            }
                            else
                            {
                                playFrame = frameNum % m_frames.Length;
                                m_frameCounter = frameNum;
                                m_loopCount = loopLoopCount;
                            }
                            break;

                        case PlayMode.PING_PONG:
                            int pingLoopEndPad = 2;
                            // A cycle of n frames takes 2n-2 steps, so the end frames are not
                            // repeated. With 4 frames the total is 6 and half is 3, and steps 0-5
                            // map to 0,1,2,3,2,1. At least 2 frames are needed, since with 1 the
                            // total is 0 and the integer division throws.
                            int pingTotalFrames = (m_frames.Length * 2) - pingLoopEndPad;

                            int pingLoopCount = Mathf.FloorToInt(frameNum / pingTotalFrames);
                            if (pingLoopCount > m_loopCount && m_loopPauseLength > 0f)
                            {
                                m_startDelayTimer = m_loopPauseLength;
                                ResetPlay();
                            }
                            else
                            {
                                int pingNumHalfFrames = pingTotalFrames / 2;
                                int pingFrameNum = frameNum % pingTotalFrames;

                                if (pingFrameNum < pingNumHalfFrames)
                                {
                                    playFrame = pingFrameNum % pingNumHalfFrames;
                                }
                                else
                                {
                                    playFrame = pingNumHalfFrames - pingFrameNum % pingNumHalfFrames;
                                }

                                m_frameCounter = frameNum;
                                m_loopCount = pingLoopCount;
                            }
                            break;
                    }

                    // The UI setter receives the sprite's name, while the renderer receives the
                    // Sprite itself.
                    if (m_spriteImageSetter != null)
                    {
                        m_spriteImageSetter.SetSprite(m_frames[playFrame].name);
                    }
                    if (m_spriteRenderer != null)
                    {
                        m_spriteRenderer.sprite = m_frames[playFrame];
                    }
                }
            }

        }
    }
}
