/*
 * Drives the on-screen tutorial: an avatar, one reusable speech-bubble message, and a pointer
 * sprite that moves along a Bézier curve through named position trackers. Each late update polls
 * the tutorial bank, and when the visible tutorial changes, its string presentation parameters
 * become show and hide requests. Show requests only stage "next" values. Per-frame state machines
 * then move the message and the pointer through Dismissed, Presenting, Presented and Dismissing,
 * and a new message replaces the old one only after the old one's hide animation has finished.
 * Trackers register by name, and the pointer path is rebuilt from them every frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LordeRix;
using UnityEngine;

public class TutorialService : Service {

	/// <summary>
	/// Each prefab is loaded and instantiated only on the first show of its element, then reused.
	/// </summary>
	private const string k_messagePrefabPath = "Prefabs/Tutorial/TutorialMessage";
	private const string k_pointerPrefabPath = "Prefabs/Tutorial/TutorialPointer";

	/// <summary>
	/// Keys into a tutorial's presentation dictionary; every value is a string and is parsed in
	/// ShowTutorialWithPresentationParameters.
	/// </summary>
	private const string k_showAvatarKey = "ShowAvatar";

	private const string k_messageKey = "Message";
	private const string k_messageTrackerKey = "MessageTracker";
	private const string k_messagePivotKey = "MessagePivot";
	private const string k_messageInjectionTypeKey = "MessageInjectionType";

	private const string k_pointerTrackerKey = "PointerTracker";
	private const string k_pointerAngleKey = "PointerAngle";
	private const string k_pointerSpeedKey = "PointerSpeed";
	private const string k_pointerScaleKey = "PointerScale";
	private const string k_pointerMirrorXKey = "PointerMirrorX";
	private const string k_pointerMirrorYKey = "PointerMirrorY";
	private const string k_pointerReverseKey = "PointerReverse";
	private const string k_pointerOscillationKey = "PointerOscillation";

	private UITutorialAvatar m_avatar;

	/// <summary>
	/// Shared lifecycle of the message and the pointer; Dismissed is the zero value, so both state
	/// fields start there even before OnCompleteInitialisation assigns them.
	/// </summary>
	public enum ElementState
	{
		Dismissed = 0,
		Dismissing,
		Presenting,
		Presented
	}

	private ElementState m_messageState;

	private UITutorialMessage m_message;
	private string m_messageKey;
	private string[] m_messageInjection;
	private UITutorialMessage.Pivot m_messagePivot;

	private Vector2 m_messagePosition;
	private string m_messageTrackerName = null;

	/// <summary>
	/// Values staged by ShowMessage; they are copied into the current fields only when the message
	/// state machine is in Dismissed.
	/// </summary>
	private string m_messageNextKey;
	private string[] m_messageNextInjection;
	private string m_messageNextTrackerName = null;
	private Vector2 m_messageNextPosition;
	private UITutorialMessage.Pivot m_messageNextPivot;


	private ElementState m_pointerState;

	private Transform m_pointer;
	/// <summary>
	/// Control points of the pointer's Bézier curve, cleared and refilled by UpdatePointerPath.
	/// </summary>
	private List<Vector2> m_pointerPath = new List<Vector2>();
	private string[] m_pointerPathTrackerNames = null;
	/// <summary>
	/// Curve parameter accumulated as time multiplied by speed; ShowPointer resets it to 0 so the
	/// motion restarts at the first control point.
	/// </summary>
	private float m_pointerPosition;
	private float m_pointerSpeed;
	private float m_pointerScale;
	private bool m_pointerMirrorX;
	private bool m_pointerMirrorY;
	private Vector2 m_pointerOscillation;
	private bool m_pointerLoopReversed;
	/// <summary>
	/// Offsets of the prefab's child sprite, captured once so that mirroring can negate them
	/// without losing the original values.
	/// </summary>
	private float m_pointerXOffset;
	private float m_pointerYOffset;

	private Dictionary<string, TutorialTrackerMono> m_positionTrackers = new Dictionary<string, TutorialTrackerMono>();

	/// <summary>
	/// Last tutorial seen from the bank, compared by reference each frame so that presentation only
	/// changes when the bank's tutorial changes.
	/// </summary>
	private Tutorial m_visibleTutorial;

	public void ShowAvatar()
	{
		if (m_avatar != null)
		{
			m_avatar.ShowUI(true);
		}
	}

	public void HideAvatar()
	{
		if (m_avatar != null)
		{
			m_avatar.ShowUI(false);
		}
	}

	public Vector2 GetAvatarMessageAnchor()
	{
		return m_avatar == null ? Vector2.zero : m_avatar.MessageAnchorPosition;
	}

	/// <summary>
	/// Stages a message. Nothing appears until ServiceLateUpdate swaps it in. The first call
	/// instantiates the prefab under the main canvas and hides it instantly, so the first Show
	/// animates from the hidden state.
	/// </summary>
	public void ShowMessage(string in_localisationKey, string[] in_injection, Vector2 in_position, string in_trackerName, UITutorialMessage.Pivot in_pivot = UITutorialMessage.Pivot.TopLeft)
	{
		if (m_message == null)
		{
			m_messagePosition = Vector2.zero;

			GameObject prefab = Resources.Load<GameObject>(k_messagePrefabPath);
			GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
			m_message = obj.GetComponentInChildren<UITutorialMessage>();
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under the new parent.
			obj.transform.SetParent(UICanvasController.main.transform, false);
			m_message.Hide(true);
		}

		m_messageNextKey = in_localisationKey;
		m_messageNextInjection = in_injection;
		m_messageNextPivot = in_pivot;

		m_messageNextPosition = in_position;
		m_messageNextTrackerName = in_trackerName;
	}

	public void HideMessage()
	{
		// Clearing the staged values stops the state machine from showing them again once the
		// current message has been dismissed.
		m_messageNextKey = null;
		m_messageNextInjection = null;
		m_messageNextTrackerName = null;
		if (m_message != null && m_messageState != ElementState.Dismissed)
		{
			m_messageState = ElementState.Dismissing;
			IMonoBasedUIAnimation[] blah = m_message.GetComponentsInChildren<IMonoBasedUIAnimation>();
			foreach (IMonoBasedUIAnimation animation in blah)
			{
				animation.ShowUI(false);
			}
		}
	}

	/// <summary>
	/// Configures the pointer and restarts it. The first call instantiates the prefab with its
	/// sprite fully transparent, so the Presenting state fades it in.
	/// </summary>
	public void ShowPointer(float in_orientation, string[] in_trackerNames, Vector2 in_oscillation, float in_speed, bool in_loopReversed, float in_scale, bool in_mirrorX = false, bool in_mirrorY = false)
	{

		SpriteRenderer renderer;
		if (m_pointer == null)
		{ 
			Transform prefab = Resources.Load<Transform>(k_pointerPrefabPath);
			m_pointer = UnityEngine.Object.Instantiate(prefab);
			m_pointerXOffset = m_pointer.GetChild(0).localPosition.x;
			m_pointerYOffset = m_pointer.GetChild(0).localPosition.y;

			renderer = m_pointer.GetComponentInChildren<SpriteRenderer>();
			Color temp = renderer.color;
			temp.a = 0f;
			renderer.color = temp;
		}
		else
		{
			renderer = m_pointer.GetComponentInChildren<SpriteRenderer>();
		}

		//scale and mirror
		m_pointerScale = in_scale;
		m_pointerMirrorX = in_mirrorX;
		m_pointerMirrorY = in_mirrorY;
		m_pointer.localScale = Vector3.one * m_pointerScale;
		renderer.flipX = m_pointerMirrorX;
		renderer.flipY = m_pointerMirrorY;
		// Mirroring also moves the child sprite to the other side of the pivot; for example, a
		// child offset of (0.5, -0.3) with mirrorX becomes (-0.5, -0.3).
		m_pointer.GetChild(0).localPosition = new Vector3(m_pointerMirrorX ? -m_pointerXOffset : m_pointerXOffset, m_pointerMirrorY ? -m_pointerYOffset : m_pointerYOffset, 0);

		//update vars
		m_pointerPathTrackerNames = in_trackerNames;
		m_pointerOscillation = in_oscillation;
		if (m_pointerMirrorX)
		{
			// Keeps the oscillation direction in line with the horizontally flipped sprite.
			m_pointerOscillation.x *= -1;
		}
		if (m_pointerMirrorY)
		{
		}
		// Fails when any named tracker is empty or unregistered, or when no points result.
		bool success = UpdatePointerPath();

		//state reset
		m_pointerPosition = 0f;
		m_pointerSpeed = in_speed;
		m_pointerLoopReversed = in_loopReversed;
		m_pointer.rotation = Quaternion.Euler(0, 0, in_orientation); 
		// The pointer snaps to the path start only after a full dismissal, and only when a first
		// point exists. Otherwise Presenting eases it from where it is.
		if (m_pointerState == ElementState.Dismissed && success)
		{
			m_pointer.position = m_pointerPath[0]; //avoids sawtoothing
		}
		// Set even if the pointer was already Presented, so every new show repeats the fade-in and
		// move to the start.
		m_pointerState = ElementState.Presenting;
	}

	public void HidePointer()
	{
		// Only flags the pointer; ServiceLateUpdate fades it out.
		if (m_pointer != null && m_pointerState != ElementState.Dismissed)
		{
			m_pointerState = ElementState.Dismissing;
		}
	}

	/// <summary>
	/// De Casteljau evaluation: each pass replaces neighbouring points with their interpolation at
	/// t until one point is left. For (0,0),(2,0),(2,2) at t=0.5, the first pass gives (1,0),(2,1)
	/// and the second gives (1.5,0.5). The input is copied, so the caller's list is untouched. With
	/// no points, temp[0] throws, but callers reach this method only after UpdatePointerPath has
	/// succeeded in the same frame.
	/// </summary>
	private Vector2 BezierPoint(IList<Vector2> in_points, float in_t)
	{ 
		int numPoints = in_points.Count;
		Vector2[] temp = new Vector2[numPoints];
		in_points.CopyTo(temp, 0);

		while ((--numPoints) > 0)
		{
			for (int i = 0; i < numPoints; ++i)
			{
				temp[i] = Vector2.LerpUnclamped(temp[i], temp[i + 1], in_t);
			}
		}

		return temp[0];
	}

	public void AddPositionTracker(TutorialTrackerMono in_trans, string in_name)
	{
		DictionaryUtils.AddOrUpdate(m_positionTrackers, in_name, in_trans);
	}

	public void RemovePositionTracker(string in_name)
	{
		m_positionTrackers.Remove(in_name);
	}

	/// <summary>
	/// Appends each named tracker and then its whole NextLink chain, in order. For example, "A,B"
	/// where A links to A2 gives A, A2, B. Returns false at the first empty or unregistered name,
	/// which leaves a partial path.
	/// </summary>
	public bool UpdatePointerPath()
	{
		//recreate path from current trackers
		m_pointerPath.Clear();
		if (m_pointerPathTrackerNames != null)
		{
			for (int i = 0; i < m_pointerPathTrackerNames.Length; ++i)
			{
				if (!string.IsNullOrEmpty(m_pointerPathTrackerNames[i]) && m_positionTrackers.ContainsKey(m_pointerPathTrackerNames[i]))
				{
					TutorialTrackerMono node = m_positionTrackers[m_pointerPathTrackerNames[i]];
					// Unity's null check also treats a destroyed tracker as null, which ends the
					// chain.
					while (node != null)
					{
						m_pointerPath.Add(node.GetPosition());
						node = node.NextLink;
					}
				}
				else
				{
					return false;
				}
			}
		}

		// A single point with an oscillation gets a second point at the offset, so the curve
		// becomes a line segment for the pointer to travel back and forth along.
		if (m_pointerPath.Count == 1 && m_pointerOscillation != Vector2.zero)
		{
			m_pointerPath.Add(m_pointerPath[0] + m_pointerOscillation);
		}

		// A null name array also ends here with an empty path.
		if (m_pointerPath.Count == 0)
		{
			return false;
		}

		return true;
	}

	private void CheckVisibleTutorial()
	{
		if (m_visibleTutorial != TutorialBank.GetInstance().VisibleTutorial)
		{
			m_visibleTutorial = TutorialBank.GetInstance().VisibleTutorial;
			if (m_visibleTutorial != null)
			{
				ShowTutorialWithPresentationParameters(m_visibleTutorial.Presentation);
			}
			else
			{
				HideMessage();
				HidePointer();
				HideAvatar();
			}
		}
	}

	public void ShowTutorialWithPresentationParameters(Dictionary<string, string> in_params)
	{
		// bool.Parse accepts only "true" or "false", in any letter case, and throws on anything
		// else.
		bool showAvatar = bool.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_showAvatarKey, "false"));
		if (showAvatar)
		{
			ShowAvatar();
		}
		else
		{
			HideAvatar();
		}

		//process message
		if (in_params.ContainsKey(k_messageKey))
		{
			string message = in_params[k_messageKey];
			// Stays at zero unless the tracker is registered right now. Afterwards,
			// ServiceLateUpdate keeps the position in step with the tracker by name.
			Vector2 messagePosition = Vector2.zero;
			string messageTracker = DictionaryUtils.GetValueOrDefault(in_params, k_messageTrackerKey, null);
			if (messageTracker != null)
			{
				TutorialTrackerMono tracker = DictionaryUtils.GetValueOrDefault(m_positionTrackers, messageTracker, null);
				if (tracker != null)
				{
					messagePosition = tracker.transform.position;
				}
			}
			UITutorialMessage.Pivot pivot = UITutorialMessage.Pivot.TopLeft;
			string pivotParam = DictionaryUtils.GetValueOrDefault(in_params, k_messagePivotKey, null);
			if (pivotParam != null)
			{
				// Enum.Parse needs an exact member name such as "TopRight" and throws otherwise.
				pivot = (UITutorialMessage.Pivot)Enum.Parse(typeof(UITutorialMessage.Pivot), pivotParam);
			}
			string[] injection = null;
			string injectionType = DictionaryUtils.GetValueOrDefault(in_params, k_messageInjectionTypeKey, null);
			// "Character" is the only recognised injection type; it injects the active customer's
			// short display name.
			if (injectionType == "Character")
			{
				injection = new string[] { CharacterUtils.CharacterToShortDisplayName(GlobalDirector.Service<GameService>().GetGame().ActiveCustomer) };
			}
			ShowMessage(message, injection, messagePosition, messageTracker, pivot);
		}
		else
		{
			HideMessage();
		}

		//process pointer
		if (in_params.ContainsKey(k_pointerTrackerKey))
		{
			// Names are not trimmed, so "A, B" looks up " B", and "A,,B" contains an empty name
			// that makes UpdatePointerPath fail.
			string[] pointerPathTrackerNames = in_params[k_pointerTrackerKey].Split(new char[] { ',' });
			// Invariant culture makes "1.5" parse the same on every device locale.
			float scale = float.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerScaleKey, "1.0"), CultureInfo.InvariantCulture);
			float angle = float.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerAngleKey, "0.0"), CultureInfo.InvariantCulture);
			float speed = float.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerSpeedKey, "1.0"), CultureInfo.InvariantCulture);
			bool reverse = bool.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerReverseKey, "false"));
			float oscillationMagnitude = float.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerOscillationKey, "0.0"), CultureInfo.InvariantCulture);
			bool mirrorX = bool.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerMirrorXKey, "false"));
			bool mirrorY = bool.Parse(DictionaryUtils.GetValueOrDefault(in_params, k_pointerMirrorYKey, "false"));
			Vector2 oscillation = Vector2.zero;
			if (oscillationMagnitude > 0f)
			{
				// The angle sets both the rotation and the oscillation direction. For example,
				// angle 90 and magnitude 0.5 give about (0, 0.5). Oscillation forces ping-pong
				// motion so the pointer bobs back and forth.
				oscillation = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * oscillationMagnitude, Mathf.Sin(angle * Mathf.Deg2Rad) * oscillationMagnitude);
				reverse = true;
			}
			if (pointerPathTrackerNames.Length > 0)
			{
				ShowPointer(angle, pointerPathTrackerNames, oscillation, speed, reverse, scale, mirrorX, mirrorY);
			}
			else
			{
				HidePointer();
			}
		}
		else
		{
			HidePointer();
		}
	}

	public override void OnCompleteInitialisation()
	{
		m_messageState = ElementState.Dismissed;
		m_pointerState = ElementState.Dismissed;
		// May find nothing, which is why every avatar call checks for null.
		m_avatar = UnityEngine.Object.FindObjectOfType<UITutorialAvatar>();
	}

	public override void OnUnregister()
	{
	}

	public override void ServiceLateUpdate()
	{
		float dt = LordeRix.Time.getDeltaTime(TimeChannel.APP);

		// Runs first so that show and hide requests made this frame reach the state machines below
		// in the same frame.
		CheckVisibleTutorial();

		//MESSAGE
		if (m_message != null)
		{
			//update position
			if (!string.IsNullOrEmpty(m_messageTrackerName) && m_positionTrackers.ContainsKey(m_messageTrackerName))
			{
				TutorialTrackerMono trans = m_positionTrackers[m_messageTrackerName];

				//Workaround fix for NRE when trying to access position of Destroyed object
				if (trans != null)
				{
					//update position
					m_messagePosition = m_positionTrackers[m_messageTrackerName].GetPosition();
				}
				else
				{
					//destroyed, remove!
					m_positionTrackers.Remove(m_messageTrackerName);
				}
			}

			switch (m_messageState)
			{
				// Dismissed loads a staged message. Presenting and Dismissing wait until no child
				// animation is tweening. Presented starts a hide when another message is staged,
				// so a swap always plays hide first and then show.
				case ElementState.Dismissed:
					// An empty or null key counts as nothing staged.
					if (!string.IsNullOrEmpty(m_messageNextKey))
					{
						//load next
						m_messageKey = m_messageNextKey;
						m_messageInjection = m_messageNextInjection;
						m_messagePivot = m_messageNextPivot;
						m_messagePosition = m_messageNextPosition;
						m_messageTrackerName = m_messageNextTrackerName;
						m_message.SetMessage(m_messageKey, m_messageInjection, m_messagePivot);
						m_message.SetPosition(m_messagePosition);
						m_message.Show();

						//clear next
						m_messageNextKey = null;
						m_messageNextInjection = null;
						m_messageNextTrackerName = null;

						m_messageState = ElementState.Presenting;
					}
					break;

				case ElementState.Dismissing:
					// The position keeps following the tracker while the bubble animates.
					m_message.SetPosition(m_messagePosition);
					bool isDismissing = false;
					IMonoBasedUIAnimation[] blah = m_message.GetComponentsInChildren<IMonoBasedUIAnimation>();
					foreach (IMonoBasedUIAnimation animation in blah)
					{
						if (animation.IsTweening())
						{
							isDismissing = true;
						}
					}
					if (!isDismissing)
					{
						//complete
						m_messageState = ElementState.Dismissed;
					}
					break;

				case ElementState.Presenting:
					// A message staged during this state waits until Presented, which then
					// dismisses the current message first.
					m_message.SetPosition(m_messagePosition);
					bool isPresenting = false;
					IMonoBasedUIAnimation[] foo = m_message.GetComponentsInChildren<IMonoBasedUIAnimation>();
					foreach (IMonoBasedUIAnimation animation in foo)
					{
						if (animation.IsTweening())
						{
							isPresenting = true;
						}
					}
					if (!isPresenting)
					{
						//complete
						m_messageState = ElementState.Presented;
					}
					break;

				case ElementState.Presented:
					m_message.SetPosition(m_messagePosition);
					if (!string.IsNullOrEmpty(m_messageNextKey))
					{
						m_messageState = ElementState.Dismissing;
						IMonoBasedUIAnimation[] animations = m_message.GetComponentsInChildren<IMonoBasedUIAnimation>();
						foreach (IMonoBasedUIAnimation animation in animations)
						{
							animation.ShowUI(false);
						}
					}
					break;
			}
		}

		//POINTER
		if (m_pointer != null)
		{
			// Rebuilt every frame so the pointer follows moving trackers. A tracker that
			// disappears starts the fade-out.
			if (!UpdatePointerPath() && m_pointerState != ElementState.Dismissing && m_pointerState != ElementState.Dismissed)
			{
				DebugPrint();
				m_pointerState = ElementState.Dismissing;
			}

			switch (m_pointerState)
			{
				case ElementState.Dismissing:
					SpriteRenderer rendererDismissing = m_pointer.GetComponentInChildren<SpriteRenderer>();
					Color currentDismissing = rendererDismissing.color;
					// Exponential fade: each frame removes a dt*5 share of the remaining alpha; at
					// dt 0.02 that is 10% per frame. Below 0.001 the alpha snaps to zero and the
					// path is cleared.
					currentDismissing.a = Mathf.Lerp(currentDismissing.a, 0f, dt * 5f);
					if (currentDismissing.a < 0.001f)
					{
						currentDismissing.a = 0f;
						m_pointerState = ElementState.Dismissed;
						m_pointerPath.Clear();
					}
					rendererDismissing.color = currentDismissing;
					break;

				case ElementState.Presenting:
					SpriteRenderer rendererPresenting = m_pointer.GetComponentInChildren<SpriteRenderer>();
					Color currentPresenting = rendererPresenting.color;
					// Fades in twice as fast as the fade-out.
					currentPresenting.a = Mathf.Lerp(currentPresenting.a, 1f, dt * 10f);
					if (currentPresenting.a > 0.999f)
					{
						currentPresenting.a = 1f;
					}
					rendererPresenting.color = currentPresenting;

					//also move towards pointer because of sawtoothing
					m_pointer.position = Vector3.Lerp(m_pointer.position, m_pointerPath[0], dt * 10f);

					// Presenting ends only when the sprite is opaque and within 0.5 units of the
					// path start.
					if (currentPresenting.a > 0.999f && Vector3.Distance(m_pointer.position, m_pointerPath[0]) < 0.5f)
					{
						//complete!
						m_pointerState = ElementState.Presented;
					}
					break;

				case ElementState.Presented:
					m_pointerPosition += dt * m_pointerSpeed;
					if (m_pointerLoopReversed)
					{
						// PingPong maps the parameter from 0 to 2 as 0 to 1 and back, and
						// SmoothStep eases both ends. At speed 1, after 1.5 s the raw value is
						// 0.5.
						m_pointer.position = BezierPoint(m_pointerPath, Mathf.SmoothStep(0, 1f, Mathf.PingPong(m_pointerPosition, 1f)));
					}
					else
					{
						// SmoothStep clamps values from 1.0 to 1.2 at 1, so at speed 1 the pointer
						// travels for 1 s and rests at the end for 0.2 s before jumping back to
						// the start.
						m_pointer.position = BezierPoint(m_pointerPath, Mathf.SmoothStep(0, 1f, m_pointerPosition % 1.2f)); //will pause between loops
					}
					break;
			}
		}
	}

	public void DebugPrint()
	{
		if (m_pointerPathTrackerNames != null)
		{
			for (int i = 0; i < m_pointerPathTrackerNames.Length; ++i)
			{
			}
		}
	}
}
