/*
 * Fades the screen through a ScreenEffectMono on the main camera. A two-state FSM enables that
 * component in the on state and disables it in the off state. While on, each update advances a
 * colour tween and passes the colour to the component. FadeToBlack starts a tween to opaque black
 * and switches the FSM on, and FadeToWhite tweens back to transparent, after which the FSM turns
 * off.
 */
using UnityEngine;

namespace LordeRix
{
    public class ScreenEffectFade : Service
    {
        private enum FadeType
        {
            BLACK,
            WHITE,
        }

        public ScreenEffectFade()
        {
            m_colour = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            // Camera.main must exist when the service is constructed, because its camera is used
            // directly.
            Camera mainCamera = Camera.main;
            m_screenEffectMono = mainCamera.GetComponent<ScreenEffectMono>();

            // If the camera doesn't have one of these, attach it to it. This shouldn't ever happen!
            if (m_screenEffectMono == null)
            {
                m_screenEffectMono = mainCamera.gameObject.AddComponent<ScreenEffectMono>();
            }

            // Create fade FSM.
            m_fsm = new FSM<OnOffFSM>("ScreenEffectFade");
            m_fsm.AddStateBinding(OnOffFSM.k_on, InitialiseOnState, UpdateOnState, false);
            m_fsm.AddStateBinding(OnOffFSM.k_off, InitialiseOffState, null, true);
            m_fsm.Start();
        }

        private void InitialiseOnState()
        {
            m_screenEffectMono.enabled = true;
        }

        private void InitialiseOffState()
        {
            m_screenEffectMono.enabled = false;
        }

        public void FadeToBlack(float in_duration)
        {
            m_colourTween = new ColorTween(Time.time, Time.time + in_duration, new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), EasingType.LINEAR, EasingOption.NORMAL, 1);
            m_fsm.ExecuteAction((int)OnOffFSM.k_on);
            m_fadeType = FadeType.BLACK;
        }

        public void FadeToWhite(float in_duration)
        {
            // This only replaces the tween; the tween is advanced only while the FSM is already
            // on, as it is after FadeToBlack.
            m_colourTween = new ColorTween(Time.time, Time.time + in_duration, new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), EasingType.LINEAR, EasingOption.NORMAL, 1);
            m_fadeType = FadeType.WHITE;
        }

        private void UpdateOnState()
        {
            if (m_colourTween != null)
            {
                m_colour = m_colourTween.UpdateWithDeltaX(Time.getDeltaTime(TimeChannel.GAME));
                if (m_colourTween.IsFinished())
                {
                    m_colourTween = null;

                    // Only a white fade switches the effect off; after a black fade the overlay
                    // stays on and opaque.
                    if (m_fadeType == FadeType.WHITE)
                    {
                        m_fsm.ExecuteAction((int)OnOffFSM.k_off);
                    }
                }
            }

            // The colour is passed on every update while on, so the last tweened value stays
            // applied after the tween ends.
            m_screenEffectMono.SetColour(m_colour);
        }

        public sealed override void ServiceUpdate()
        {
            m_fsm.UpdateFSM();
        }

        private ScreenEffectMono m_screenEffectMono;
        private Color m_colour;

        private FadeType m_fadeType;
        private ColorTween m_colourTween;
        private FSM<OnOffFSM> m_fsm;

        private const string k_materialName = "ScreenEffect_Fade";
    }
}
