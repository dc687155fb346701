/*
 * Shows validation progress as a filling bar with a pulsing icon, then turns into an interactable
 * done state. Awake finds the named children and hides every image. The first
 * SetValidationProgress after Awake runs Init, which shows the images and starts either filling or
 * already filled. Later calls only change the target progress. Update steps through FILLING,
 * CHANGING_TO_FILLED and FILLED, decays any Pulse, and reports the icon centre to the validation
 * service.
 */
using UnityEngine;
using LordeRix;
using Time = UnityEngine.Time;

public class UIValidateButton : MonoBehaviour
{
	/// <summary>
	/// Pulse starts the icon scale bonus at 0.25 and lets it fall at an accelerating rate.
	/// </summary>
	private const float k_pulseInitialMagnitude = 0.25f;
	private const float k_pulseInitialGravity = 0.5f;
	private const float k_pulseGravityRate = 20f;

	private UIButtonAnimation m_animation;
	private UIButtonInteractionController m_interactionController;
	private ActivityValidationService m_validationService;

	private float m_progress;
	private float m_progressIconAnimTimer;
	private UnityEngine.UI.Image m_progressFill;
	private UnityEngine.UI.Image m_progressIcon;
	private Transform m_doneContainer;
	private Transform m_doneRays1;
	private Transform m_doneRays2;

	private bool m_awakened;
	private bool m_initialised;

	private float m_pulseFactor;
	private float m_pulseGravity;

	private enum AnimationState
	{
		FILLING,
		CHANGING_TO_FILLED,
		FILLED
	};

	private AnimationState m_animState;

	public UIValidateButton()
	{
	}

	private void Awake()
	{
		if (!m_awakened)
		{
			m_animation = GetComponentInChildren<UIButtonAnimation>();
			m_interactionController = GetComponentInChildren<UIButtonInteractionController>();
			// Each of these named children must exist under this object.
			m_progressFill = GameObjectUtils.FindChildByName(gameObject, "ProgressFill").transform.GetComponent<UnityEngine.UI.Image>();
			m_progressIcon = GameObjectUtils.FindChildByName(gameObject, "ProgressIcon").GetComponent<UnityEngine.UI.Image>();
			m_doneContainer = GameObjectUtils.FindChildByName(gameObject, "DoneContainer").transform;
			m_doneRays1 = GameObjectUtils.FindChildByName(gameObject, "DoneRays1").transform;
			m_doneRays2 = GameObjectUtils.FindChildByName(gameObject, "DoneRays2").transform;
			
			//After finding children we need to disable the ui components on this object so it's not visible
			UnityEngine.UI.Image[] images = GetComponentsInChildren<UnityEngine.UI.Image>();
			foreach(UnityEngine.UI.Image image in images) {
				image.enabled = false;
			}
			m_awakened = true;
		}
	}

	private void Init()
	{
		//Once we've set the progress we re-enable all images
		UnityEngine.UI.Image[] images = GetComponentsInChildren<UnityEngine.UI.Image>();
		foreach(UnityEngine.UI.Image image in images) {
			image.enabled = true;
		}
		// Progress that is already complete skips the fill and swell and goes straight to the
		// interactable done state.
		if (m_progress >= 1.0f)
		{
			m_animState = AnimationState.FILLED;

			m_doneContainer.localScale = Vector3.one;
			m_progressIcon.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

			m_doneRays1.gameObject.SetActive(false);
			m_doneRays2.gameObject.SetActive(false);

			m_animation.Attract = false;
			m_interactionController.SetLocalInteractable(true);

			m_progressFill.transform.localScale = Vector3.one;
		}
		else
		{
			m_animState = AnimationState.FILLING;

			m_doneContainer.localScale = Vector3.zero;
			m_progressIcon.color = Color.white;
			
			// The bar scale is capped at 1 even if progress exceeds it.
			m_progressFill.transform.localScale = new Vector3(Mathf.Min(m_progress, 1.0f), 1.0f, 1.0f);

			m_animation.Attract = false;
			m_interactionController.SetLocalInteractable(false);
		}

		m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
		m_initialised = true;
	}

	/// <summary>
	/// Returns false before Awake so the caller can retry. Only the first successful call
	/// initialises, and later calls just move the target the fill chases.
	/// </summary>
	public bool SetValidationProgress(float in_progress)
	{
		if (!m_awakened)
		{
			return false;	//Can't set if we haven't awakened yet
		}

		m_progress = in_progress;

		if (!m_initialised)
		{
			Init();
		}

		return true;
	}

	/// <summary>
	/// Pulses are ignored once filling has finished.
	/// </summary>
	public void Pulse()	//Set animation to give elastic response
	{
		if (m_animState == AnimationState.FILLING)
		{
			m_pulseFactor = k_pulseInitialMagnitude;
			m_pulseGravity = k_pulseInitialGravity;

			m_progressIconAnimTimer = 0.0f;
		}
	}

	private void Update()
	{
		switch (m_animState)
		{
			case AnimationState.FILLING:
			{
				const float minPulseFrequency = 1.5f;
				const float maxPulseFrequency = 0.5f;
				// The value acts as the cycle length in seconds, from 1.5 at zero progress to 0.5
				// when full.
				float pulseFrequency = Mathf.Lerp(minPulseFrequency, maxPulseFrequency, m_progress);
				float normalised = Mathf.Sin(2.0f * Mathf.PI * (m_progressIconAnimTimer / pulseFrequency));
				float remapped = 0.5f * (normalised + 1.0f);
				m_progressIcon.transform.localScale = Vector3.one * (Mathf.LerpUnclamped(0.95f, 1.05f, remapped) + m_pulseFactor);	//Add pulse to icon
				m_progressIconAnimTimer = (m_progressIconAnimTimer + Time.deltaTime) % pulseFrequency;
			
				float currentFillAmount = m_progressFill.transform.localScale.x;

				// The bar grows by at most one full width per second and never passes the
				// progress, e.g. going from 0.2 to 0.8 takes 0.6 seconds. A lower progress drops
				// the bar at once.
				float progressToReach = Mathf.Min(currentFillAmount + Time.deltaTime, m_progress);
				m_progressFill.transform.localScale = new Vector3(Mathf.Min(progressToReach, 1.0f), 1.0f, 1.0f);

				if (progressToReach >= 1.0f)
				{
					// The timer restarts so the swell below runs from zero.
					m_progressIconAnimTimer = 0.0f;
					m_progressFill.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					GlobalDirector.Service<AudioService>().Play2DSound("UI_Sparkle", 0);
					m_animState = AnimationState.CHANGING_TO_FILLED;
				}
			}
			break;

			case AnimationState.CHANGING_TO_FILLED:
			{
				const float in_totalSwellTime = 0.6f;
				// When the 0.6 second swell ends, the timer is clamped so this frame draws the
				// final pose, and then the button becomes interactable.
				if (m_progressIconAnimTimer >= in_totalSwellTime)
				{
					m_progressIconAnimTimer = in_totalSwellTime;

					m_animation.Attract = true;
					m_interactionController.SetLocalInteractable(true);

					m_animState = AnimationState.FILLED;

					TutorialBank.GetInstance().ProcessMessage("ActivityValidated");
				}

				float remainder = m_progressIconAnimTimer / in_totalSwellTime;
				m_progressIcon.transform.localScale = Vector3.one * Mathf.Lerp(1.0f, 2.5f, remainder);
				// LerpUnclamped keeps the back-ease overshoot, so the done container briefly
				// scales past 1.
				m_doneContainer.localScale = Vector3.one * Mathf.LerpUnclamped(0.0f, 1.0f, EasingCurves.GetValue(EasingType.BACK_EASE_OUT, remainder));
				m_progressIcon.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), remainder);

				m_progressIconAnimTimer += Time.deltaTime;
			}
			break;

			case AnimationState.FILLED:
			{
				m_doneRays1.Rotate(0.0f, 0.0f, -30.0f * Time.deltaTime);
				m_doneRays2.Rotate(0.0f, 0.0f, 30.0f * Time.deltaTime);
			}
			break;
		}

		if (m_pulseFactor > 0.0f) //Apply elastic effect on icon scale
		{
			float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.APP);

			// The fall rate grows by 20 per second from 0.5, so the 0.25 bonus reaches zero after
			// about 0.135 seconds.
			m_pulseGravity += k_pulseGravityRate * deltaTime;
			m_pulseFactor = Mathf.Max(m_pulseFactor - (m_pulseGravity * deltaTime), 0.0f);
		}
		else
		{
			m_pulseGravity = 0.0f;
		}

		if (m_validationService != null)
		{
			RectTransform rectTransform = m_progressIcon.transform as RectTransform;

			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			// Averaging the four world corners gives the icon's world-space centre. Nothing is
			// reported until Init has fetched the service.
			Vector3 location = (corners[0] + corners[1] + corners[2] + corners[3]) * 0.25f;

			m_validationService.SetValidateButtonPosition(location);
		}
	}
}
