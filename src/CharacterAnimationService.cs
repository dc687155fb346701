/*
 * Drives the Spine animations of registered characters. AddCharacter registers an avatar with its
 * settings, starts eye tracking and an idle, and rolls a tolerance for each event. HandleEvent
 * counts gameplay events; once an event's counter reaches its rolled tolerance, it plays a
 * reaction and rolls again. ServiceUpdate moves the shared eye-tracking target to the pointer,
 * runs the entrance intro, plays attract animations after idle time and advances a scale tween.
 * HandleAnimationComplete picks the next idle or pose when a base-track animation ends with
 * nothing queued.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LordeRix;
using Spine;

public class CharacterAnimationService : Service
{
	// Event status
	public enum EventTrigger
	{
		SELECTION = 0,
		ACTIVATION,
		SUCCESS,
		FAIL,
		INTRO,
		TRANSITION_RIGHT,
		TRANSITION_LEFT,
		POSE,
		POSENOMIX,
		COUNT
	};

	/// <summary>
	/// Both arrays are indexed by (int)EventTrigger. A reaction plays only once the counter reaches
	/// the tolerance, and then the counter resets and the tolerance is rolled again.
	/// </summary>
	private int[]	m_eventCounters;
	private int[]	m_eventTolerance;
	/// <summary>
	/// Seconds on the GAME channel since the last HandleEvent call. It is compared with
	/// m_attractTimer to start an attract animation.
	/// </summary>
	private float	m_timeSinceLastTouch;

	/// <summary>
	/// One transform shared by every registered controller as its eye-tracking target.
	/// </summary>
	private Transform	m_eyeTracking;
	/// <summary>
	/// One delay for all characters. AddCharacter and each attract playback roll it again from a
	/// single character's settings.
	/// </summary>
	private float		m_attractTimer;

	// Character Info
	private CharacterAvatar m_currentCharacter;
	private List<CharacterAnimation> m_characterAnimations;
	private readonly Vector3 m_characterStartingPosition = new Vector3(0f, -1.5f, 0f);

	// Character Animation Info
	private class CharacterAnimation
	{
		public CharacterAnimationSettings Settings;		// Animation Settings
		public CharacterAnimationController Controller;	// Avatar

		/// <summary>
		/// Shuffle-bag state: PoseSequence holds pose indices and PoseSequenceIndex holds the next
		/// slot. A value of -1 forces a reset and Shuffle on first use.
		/// </summary>
		public int PoseSequenceIndex;
		public int[] PoseSequence;
	}

	// Character scale tween
	private FloatTween m_characterScaleTween;
	private Transform m_customerNode;
	private bool m_introInitDone = false;
	private int m_introFrameCount = 0;

	/// <summary>
	/// While this is set, eye tracking is stopped and ServiceUpdate skips attract animations and
	/// the scale tween. Finished base animations then chain into poses.
	/// </summary>
	private bool m_poseMode;
	public	bool	ShowAnimationOutput;

	#region Service methods

	public void SetPoseMode(bool in_enabled)
	{
		// Repeating the current mode returns early, so eye tracking is not toggled a second time.
		if (m_poseMode == in_enabled)
		{
			return;
		}
		m_poseMode = in_enabled;
		for (var i = 0; i < m_characterAnimations.Count; i++)
		{
			if (m_poseMode)
			{
				m_characterAnimations[i].Controller.StopEyeTracking();
			}
			else
			{
				m_characterAnimations[i].Controller.StartEyeTracking(m_eyeTracking);
			}
		}
	}

	/// <summary>
	/// Must run before the other members, since they use the arrays, list and tracking object
	/// created here.
	/// </summary>
	public override void OnCompleteInitialisation()
	{
		m_eventCounters 	= new int[(int) EventTrigger.COUNT];
		m_eventTolerance 	= new int[(int) EventTrigger.COUNT];
		m_characterAnimations 	= new List<CharacterAnimation>();

		if (m_eyeTracking == null)
		{
			m_eyeTracking = new GameObject("EyeTracking-Input").transform;
		}
	}

	public override void ServiceUpdate()
	{
		if (m_characterAnimations.Count <= 0)
			return;

		EyeTracking();

		// Update intro
		if (m_characterAnimations[0].Controller.Animation.AnimationName == "hairscene_entrance01")
		{
			// The check looks only at the first registered character's animation, but IntroUpdate
			// moves m_currentCharacter.
			IntroUpdate();
		}

		// Returning here also holds the scale tween still until pose mode ends.
		if (m_poseMode)
		{
			return;
		}

		// Attract animations
		m_timeSinceLastTouch += LordeRix.Time.getDeltaTime(TimeChannel.GAME);
		if (m_timeSinceLastTouch >= m_attractTimer)
		{
			// The int Random.Range excludes its upper bound, so passing the count lets any
			// registered character be picked.
			var index = Random.Range(0, m_characterAnimations.Count);
			var current = m_characterAnimations[index];

			current.Controller.PlayAnimation(current.Settings.GetRandomAnimation(current.Settings.AttractAnimations), 0, false, true);
			m_attractTimer = current.Settings.CalculateRandomTimer(current.Settings.AttractTimer);
			m_timeSinceLastTouch = 0f;
		}

		if (m_characterScaleTween != null)
		{
			m_characterScaleTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
			if (m_characterScaleTween.IsFinished())
			{
				m_customerNode.localScale = Vector3.one * m_characterScaleTween.GetEndValue();

				m_characterScaleTween = null;
			}
			else
			{
				m_customerNode.localScale = Vector3.one * m_characterScaleTween.GetValue();
			}
		}
	}

	public void HandleAnimationComplete(TrackEntry entry, CharacterAnimationController controller)
	{
		// Tracks above 0 are overlays. They are stopped once their last entry finishes and never
		// lead to idle or pose playback.
		if (entry.TrackIndex > 0)
		{
			// Dispose extra track animations.
			if (entry.Next == null)
			{
				controller.StopAnimationTrack(entry.TrackIndex);
			}
			return;
		}

		// Avoid stop whole animations if exist queued animations to play.
		if (entry.next != null)
		{
			return;
		}

		// The base track ended with nothing after it. Pose mode with at least one pose plays the
		// next pose at 80% speed; otherwise a random idle plays.
		var animation = m_characterAnimations.Find(m_characterAnimation => m_characterAnimation.Controller == controller);
		var settings = animation.Settings;

		TrackEntry trackEntry;
		if (m_poseMode && settings.PoseAnimations.Length > 0)
		{
			trackEntry = PlaySequencedAnimation(controller, settings.PoseAnimations, animation.PoseSequence, ref animation.PoseSequenceIndex);
			trackEntry.TimeScale = 0.8f;
		}
		else
		{
			var animationName = settings.GetRandomAnimation(settings.Body_IdleAnimations);
			trackEntry = controller.PlayAnimation(animationName, 0, false, false);

			// For development: find animation controller output
			if(ShowAnimationOutput)
			{
				var gameCharAnimSettings = GameObject.FindObjectOfType<CharacterAnimationSettingsMono>();
				gameCharAnimSettings.AddAnimationOutput(controller.CharacterName, animationName);
			}
		}
	}

	private void CalculateEventTolerance(CharacterAnimationSettings settings, EventTrigger e)
	{
		CharacterAnimationSettings.AnimationTolerance at;

		// POSENOMIX shares PoseTolerance with POSE; any other value leaves the stored tolerance
		// unchanged.
		switch (e)
		{
			case EventTrigger.SELECTION: at = settings.SelectionTolerance; break;
			case EventTrigger.ACTIVATION: at = settings.ActivationTolerance; break;
			case EventTrigger.SUCCESS: at = settings.SuccessTolerance; break;
			case EventTrigger.FAIL: at = settings.FailTolerance; break;
			case EventTrigger.INTRO: at = settings.IntroTolerance; break;
			case EventTrigger.TRANSITION_LEFT: at = settings.TransitionLeftTolerance; break;
			case EventTrigger.TRANSITION_RIGHT: at = settings.TransitionRightTolerance; break;
			case EventTrigger.POSE: at = settings.PoseTolerance; break;
			case EventTrigger.POSENOMIX: at = settings.PoseTolerance; break;
			default:
				return;
		}

		// The slot is shared by all characters, so the most recent call's value stands. In
		// HandleEvent's loop, that is the last character in the list.
		m_eventTolerance[(int) e] = settings.CalculateRandomTolerance(at);
	}

	public void HandleEvent(EventTrigger e)
	{
		var index = (int)e;

		// Any event counts as a touch and restarts the attract countdown.
		m_timeSinceLastTouch = 0f;
		// The counter rises before playback, so PlayRandomAnimation sees the new count. With
		// tolerance 3, events one and two play nothing, and event three plays a reaction and
		// triggers a new roll.
		m_eventCounters[index]++;

		for (int i = 0; i < m_characterAnimations.Count; i++)
		{
			var current = m_characterAnimations[i];
			switch (e)
			{
				// SELECTION only counts; ACTIVATION is the event that plays SelectionAnimations.
				case EventTrigger.SELECTION:
					break;
				case EventTrigger.ACTIVATION:
					PlayRandomAnimation(current, current.Settings.SelectionAnimations, index);
					break;

				case EventTrigger.SUCCESS:
					PlayRandomAnimation(current, current.Settings.SuccessAnimations, index);
					break;

				case EventTrigger.FAIL:
					PlayRandomAnimation(current, current.Settings.FailAnimations, index);
					break;

				case EventTrigger.INTRO:
					DoIntroAnimation();
					break;

				case EventTrigger.TRANSITION_LEFT:
					// Only when the transition actually plays is a random idle requested after it,
					// with a 0.2 mix.
					if (PlayRandomAnimation(current, current.Settings.TransitionLeftAnimations, index))
					{
						// Tweak
						TrackEntry trackEntry = current.Controller.PlayAnimation(current.Settings.GetRandomAnimation(current.Settings.Body_IdleAnimations), 0, false, true);
						trackEntry.MixDuration = .2f;
					}
					break;

				case EventTrigger.TRANSITION_RIGHT:
					if (PlayRandomAnimation(current, current.Settings.TransitionRightAnimations, index))
					{
						// Tweak
						TrackEntry trackEntry = current.Controller.PlayAnimation(current.Settings.GetRandomAnimation(current.Settings.Body_IdleAnimations), 0, false, true);
						trackEntry.MixDuration = .2f;
					}
					break;
				// Pose events ignore the tolerance and play the next pose in the character's
				// sequence. POSE sets a 0.2 mix, while POSENOMIX leaves the mix as returned.
				case EventTrigger.POSE:
						TrackEntry trackEntry2 = PlaySequencedAnimation(current.Controller, current.Settings.PoseAnimations, current.PoseSequence,
							ref current.PoseSequenceIndex);
						trackEntry2.mixDuration = .2f;
					break;
				case EventTrigger.POSENOMIX:
						PlaySequencedAnimation(current.Controller, current.Settings.PoseAnimations, current.PoseSequence,
							ref current.PoseSequenceIndex);
					break;
				default:
					break;
			}
		}

		// The reset and new roll happen after the loop, so every character is checked against the
		// same counter value.
		if (m_eventCounters[index] >= m_eventTolerance[index])
		{
			m_eventCounters[index] = 0;
			for (int i = 0; i < m_characterAnimations.Count; i++)
			{
				CalculateEventTolerance(m_characterAnimations[i].Settings, e);
			}
		}
	}

	private bool PlayRandomAnimation(CharacterAnimation ani, CharacterAnimationSettings.WeightedAnimation[] wAni, int eventIndex)
	{
		// Returns whether a reaction played, so transition events can follow it with an idle.
		if (m_eventCounters[eventIndex] >= m_eventTolerance[eventIndex])
		{
			TrackEntry trackEntry = ani.Controller.PlayAnimation(ani.Settings.GetRandomAnimation(wAni), 0, false, false);
			trackEntry.mixDuration = .2f;

			// For development: find animation controller output
			if(ShowAnimationOutput)
			{
				var gameCharAnimSettings = GameObject.FindObjectOfType<CharacterAnimationSettingsMono>();
				gameCharAnimSettings.AddAnimationOutput(ani.Controller.CharacterName, ani.Controller.Animation.AnimationName);
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	private TrackEntry PlaySequencedAnimation(CharacterAnimationController controller,
		CharacterAnimationSettings.WeightedAnimation[] in_animations, int[] in_sequence,
		ref int ref_index)
	{
		// An index of -1 or one past the end starts a new pass: the index resets to 0 and the
		// indices are passed to Shuffle. With 3 poses, each sequence entry plays once before the
		// next reset.
		if (ref_index < 0 || ref_index >= in_sequence.Length)
		{
			ref_index = 0;
			in_sequence.Shuffle();
		}

		// For development: find animation controller output
		if(ShowAnimationOutput)
		{
			var gameCharAnimSettings = GameObject.FindObjectOfType<CharacterAnimationSettingsMono>();
			gameCharAnimSettings.AddAnimationOutput(controller.CharacterName, in_animations[in_sequence[ref_index]].AnimationName);
		}
		return controller.PlayAnimation(in_animations[in_sequence[ref_index++]].AnimationName);
	}

	private void EyeTracking()
	{
		// The target moves only while the left button is held and the pointer is not over UI;
		// otherwise it stays where it was last set.
		if (m_eyeTracking != null && Input.GetMouseButton(0))
		{
			if(EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject())
			{
				var camera			 = Camera.main;
				var cameraPos	 = camera.transform.position;
				var cameraHeightAt = camera.orthographicSize * 2.0f;

				// Viewport coordinates are mapped around the camera centre. With orthographic size
				// 5 and aspect 0.5, the view is 10 high and 5 wide, so viewport x 1.0 lands 2.5
				// units right of the camera.
				var worldPosition = camera.ScreenToViewportPoint(Input.mousePosition);
				worldPosition.x = cameraPos.x + ((worldPosition.x - 0.5f) * (cameraHeightAt * camera.aspect));
				worldPosition.y = cameraPos.y + ((worldPosition.y - 0.5f) * cameraHeightAt);
				worldPosition.z = 0.0f;

				m_eyeTracking.position = worldPosition;
			}
		}
	}

	#endregion

	public bool AddCharacter(CharacterAvatar avatar, CharacterAnimationSettings animationSettings = null)
	{
		// The avatar becomes current even when the duplicate check below rejects it.
		m_currentCharacter = avatar;

		// Names must be unique; a repeated name returns false before any subscription or
		// registration.
		for (int i = 0; i < m_characterAnimations.Count; i++)
		{
			if (m_characterAnimations[i].Controller.CharacterName == avatar.Char.Name)
			{
				return false;
			}
		}

		// Prepare callback for Avatar animation controller
		avatar.AnimController.Animation.AnimationState.Complete += avatar.AnimController.HandleAnimationComplete;

		// Share eye-look animations
		avatar.AnimController.StartEyeTracking(m_eyeTracking);

		var character = new CharacterAnimation();
		character.Controller = avatar.AnimController;

		// Allow null animation settings as it will load custom animation set
		if (!animationSettings)
		{
			var animationSettingsMono = GameObject.FindObjectOfType<CharacterAnimationSettingsMono>();
			character.Settings = (animationSettingsMono == null) ? null : animationSettingsMono.Settings;
		}
		else
		{
			character.Settings = animationSettings;
		}

		// From here on, Settings must be non-null. Without an argument, this means the scene needs
		// a CharacterAnimationSettingsMono.
		m_attractTimer = character.Settings.CalculateRandomTimer(character.Settings.AttractTimer);

		// Initialize event context
		character.PoseSequenceIndex = -1;
		character.PoseSequence = new int[character.Settings.PoseAnimations.Length];
		for (int i = 0; i < character.PoseSequence.Length; i++)
		{
			character.PoseSequence[i] = i;
		}
		for (int i = 0; i < (int)EventTrigger.COUNT; i++)
		{
			CalculateEventTolerance(character.Settings, (EventTrigger)i);
		}

		// Set-up animations
		m_characterAnimations.Add(character);
		// The list position picks the starting idle, clamped to the idle array. With two idles,
		// the third character (index 2) starts on idle 1.
		int idx = m_characterAnimations.IndexOf(character);
		idx = Mathf.Clamp(idx, 0, character.Settings.Body_IdleAnimations.Length - 1);
		avatar.AnimController.PlayAnimation(character.Settings.Body_IdleAnimations[idx].AnimationName);

		return true;
	}

	/// <summary>
	/// Passing true detaches each controller's completion handler; passing false reattaches it and
	/// starts a random idle. AddCharacter already attaches one, so false without a prior true
	/// attaches it twice.
	/// </summary>
	public void FreezeAfterAnimation(bool in_toFreeze)
	{
		for(int i = 0; i < m_characterAnimations.Count; i++)
		{
			CharacterAnimationController characterAnimationController = m_characterAnimations[i].Controller;
			CharacterAnimationSettings characterAnimationSettings = m_characterAnimations[i].Settings;

			if (in_toFreeze)
			{
				characterAnimationController.Animation.AnimationState.Complete -= characterAnimationController.HandleAnimationComplete;
			}
			else
			{
				characterAnimationController.Animation.AnimationState.Complete += characterAnimationController.HandleAnimationComplete;
				string idleAnimation = characterAnimationSettings.GetRandomAnimation(characterAnimationSettings.Body_IdleAnimations);
				characterAnimationController.PlayAnimation(idleAnimation);
		
				// For development: find animation controller output
				if(ShowAnimationOutput)
				{
					var gameCharAnimSettings = GameObject.FindObjectOfType<CharacterAnimationSettingsMono>();
					gameCharAnimSettings.AddAnimationOutput(characterAnimationController.CharacterName, characterAnimationController.Animation.AnimationName);
				}
			}
		}
	}

	private void DoIntroAnimation()
	{
		// Clearing these makes the next IntroUpdate redo the placement and the hair reset, and put
		// the first frame at (13,0,0).
		m_introInitDone = false;
		m_introFrameCount = 0;
		var current = m_characterAnimations.Find(m_characterAnimation => m_characterAnimation.Controller == m_currentCharacter.AnimController);
		// Hair damping stays at -1 until the intro entry ends and then returns to 0. A zero mix
		// starts the intro without blending.
		m_currentCharacter.Hair.SetFullMotionDampingFrames(-1);
		TrackEntry trackEntry = m_currentCharacter.AnimController.PlayAnimation(current.Settings.GetRandomAnimation(current.Settings.IntroAnimations));
		trackEntry.MixDuration = 0;
		trackEntry.End += _track =>
		{
			m_currentCharacter.Hair.SetFullMotionDampingFrames(0);
		};
		m_currentCharacter.AnimController.PlayAnimation(current.Settings.GetRandomAnimation(current.Settings.Body_IdleAnimations), 0, false, true);
	}

	private void FinishIntroAnimationInit()
	{
		m_currentCharacter.AnimController.Animation.transform.position = m_characterStartingPosition;

		// Make sure all hair strands are displayed in correct position for Intro Animation
		var hairService = LocalDirector.GetInstance().GetService<HairService>();
		var hairRoots = hairService.HairRoots;
		for (int i = 0; i < hairRoots.Count; i++)
		{
			if (hairRoots[i].Strand != null)
			{
				hairRoots[i].Strand.Simulate(0.0f);
			}
		}
		m_introInitDone = true;
	}

	/// <summary>
	/// Runs every ServiceUpdate while the entrance animation plays. The first frame sets (13,0,0),
	/// and later frames hold the starting position.
	/// </summary>
	private void IntroUpdate()
	{
		if (!m_introInitDone)
		{
			FinishIntroAnimationInit();
		}
		if (m_introFrameCount == 0)
		{
			m_currentCharacter.AnimController.Animation.transform.position = new Vector3(13f, 0f, 0f);
		}
		else
		{
			m_currentCharacter.AnimController.Animation.transform.position = m_characterStartingPosition;
		}
		m_introFrameCount++;
	}

	public void ScaleCharacter(float fromScale, float toScale, float scaleDuration)
	{
		// The node is found by name on every call; a scene without CustomerNode throws here.
		m_customerNode = UnityEngine.GameObject.Find("CustomerNode").transform;

		// ServiceUpdate advances this tween and writes it as a uniform scale. On finish, it snaps
		// to the end value and clears the tween.
		m_characterScaleTween = new FloatTween(0f, scaleDuration, fromScale, toScale, EasingType.LINEAR, EasingOption.NORMAL, 1);
	}

	public bool IsScaling()
	{
		if (m_characterScaleTween != null)
		{
			return !m_characterScaleTween.IsFinished();
		}

		return false;
	}
}
