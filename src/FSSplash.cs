/*
 * Splash state that plays the intro video and then fades out a full-screen overlay before loading
 * MainMenu. The overlay starts fully opaque in the constructor. On activation the curtain closes
 * at once and the video plays. UpdateActiveState then moves through VIDEO, a 1.5-second wait, and
 * FADE, a 0.3-second alpha ramp, to DONE, which requests the scene change once.
 */
using System;
using UnityEngine;


public class FSSplash : FSGeneric
{
	enum State
	{
		/// <summary>
		/// VIDEO is the enum's first value, so it is the default state of m_state.
		/// </summary>
		VIDEO,
		FADE,
		DONE
	}

	const string k_name = "Splash";
	const float k_fadeDuration = .3f;
	CanvasGroup m_overlay;
	State m_state;
	float m_videoEndDelay;
	float m_fadeTimer;

	public FSSplash() : base( FlowStateType.SPLASH, FlowStateLayer.MAIN, k_name )
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.NONE;

		var go = GameObject.Find("PostVideoOverlay");
		m_overlay = go.GetComponent<CanvasGroup>();
		// Alpha 1 keeps the overlay covering the screen until the fade begins.
		m_overlay.alpha = 1;
	}

	public override void StartActiveState ()
	{
		base.StartActiveState ();

		UICurtain curtain = UnityEngine.Object.FindObjectOfType<UICurtain>();
		curtain.CloseImmediately();

		FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.CancelOnInput;
		LordeRix.LocalDirector.GetInstance().GetService<LordeRix.VideoService>().PlayVideo("IntroVideo3Small.mp4", 16, controlMode);
		// The 1.5-second countdown starts after the PlayVideo call returns.
		m_videoEndDelay = 1.5f;
	}

	public override void UpdateActiveState () 
	{
		base.UpdateActiveState();
		switch(m_state)
		{
		case State.VIDEO:
			m_videoEndDelay -= Time.deltaTime;
			if(m_videoEndDelay < 0)
			{
				m_state = State.FADE;
				LordeRix.GlobalDirector.Service<PSDKService>().HideIOSStatusBar();
			}                
			break;
		case State.FADE:                
			m_fadeTimer += Time.deltaTime;
			// Mathf.Lerp clamps its fraction, so alpha moves from 1 to 0 across 0.3 seconds; at
			// 0.15 seconds it is 0.5.
			m_overlay.alpha = Mathf.Lerp(1, 0, m_fadeTimer/k_fadeDuration);
			if(m_fadeTimer >= k_fadeDuration)
			{
				// Moving to DONE first means later updates fall to the default case and do not
				// request the scene change again.
				m_state = State.DONE;
                FlowService flow = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();
                flow.ChangeScene("MainMenu");
			}
			break;
		default:
			break;
		}
	}

	//------------------------------
	// Overriden Public Methods
	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}
}
