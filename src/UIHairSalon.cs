/*
 * Drives the hair salon's presenting sequence. It jumps the parallax to page 1 and scrolls to page
 * 2 over 0.6 s, then plays the customer intro, and after 2 more seconds fires FSM action 2. Setup
 * must supply the animation and parallax services before presenting starts.
 */
using UnityEngine;
using LordeRix;

public class UIHairSalon : UIActivity
{
	private const string k_name = "UIHairSalon";

	private enum AnimState
	{
		NONE,
		PANNING,
		CUSTOMER_INTRO,

	}

	public override void StartInitializationState()
    {
		m_UIContainer = GameObjectUtils.FindChildByName(gameObject, "UI");
		base.StartInitializationState();
    }

	public UIHairSalon()
	{

	}
    public void Setup(CharacterAnimationService animService, ParallaxService parallaxService)
    {
        m_animService = animService;
        m_parallaxService = parallaxService;
    }

	public override void StartPresentingState()
	{
		m_animState = AnimState.PANNING;
		// One countdown timer is reused for each stage: 0.6 s of panning and then 2.0 s of intro,
		// 2.6 s in total.
		m_animStateCountdownTimer = k_panDuration;
		m_parallaxService.ScrollImmediate(1, UISelectionType.AUTO);
		m_parallaxService.TransitionTime = k_panDuration;
		m_parallaxService.ScrollTo(2, UISelectionType.AUTO);
		base.StartPresentingState();
	}

	public override void UpdatePresentingState()
	{
		switch (m_animState)
		{
			case AnimState.PANNING:
				// Counts down on the GAME time channel; when it reaches zero or less, the next
				// stage begins.
				m_animStateCountdownTimer -= LordeRix.Time.getDeltaTime(TimeChannel.GAME);
				if (m_animStateCountdownTimer <= 0.0f)
				{
					m_animStateCountdownTimer = k_introDuration;
					m_animService.HandleEvent(CharacterAnimationService.EventTrigger.INTRO);
					m_animState = AnimState.CUSTOMER_INTRO;
				}
				break;
			case AnimState.CUSTOMER_INTRO:
				m_animStateCountdownTimer -= LordeRix.Time.getDeltaTime(TimeChannel.GAME);
				if (m_animStateCountdownTimer <= 0.0f)
				{
					m_fsm.ExecuteAction(2);
					// NONE has no case, so no further action fires until presenting starts again.
					m_animState = AnimState.NONE;
				}
				break;
		}
	}

	private CharacterAnimationService m_animService;
	private ParallaxService m_parallaxService;

	private const float k_introDuration = 2.0f;
	private const float k_panDuration = 0.6f;

	private float m_animStateCountdownTimer;
	private AnimState m_animState = AnimState.NONE;
}
