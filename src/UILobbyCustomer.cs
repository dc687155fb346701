/*
 * Drives the lobby customer view with its activity buttons and request bubble. Initialization
 * finds its UI, the camera and the scene controller, then fires FSM action 0 straight away.
 * Presenting waits for the camera to reach CentredOut, then once shows the UI, the staggered lists
 * and the bubble and closes the door. It fires action 2 after every list has finished tweening.
 * The setters let outside code update button states, the requested activity and the
 * character-select button.
 */
using LordeRix;
using UnityEngine;

public class UILobbyCustomer : UIBMonoAnimated
{
	private const string k_name = "UILobbyCustomer";

	[SerializeField]
	private GameObject m_requestBubble;

	[SerializeField]
	private UIButtonInteractionController m_characterSelectButton;

	[SerializeField]
	private GameObject m_eventButton;

	/// <summary>
	/// Indexed by (int)Game.ActivityType; null entries are skipped, and EVENT uses m_eventButton
	/// instead.
	/// </summary>
	public UIButtonStatus[] m_activityButtonStatus = new UIButtonStatus[0];

	private FAGenericMessage m_requestButtonAction;

	private UISpriteSetter m_requestButtonImage;

	private MenuCameraControl m_cameraControl;

	private LobbySceneController m_sceneController;

	private UIAppearStaggeredList[] m_activityList;

	/// <summary>
	/// Set once the one-time show step has run, since UpdatePresentingState runs every frame;
	/// cleared in StartPresentingState.
	/// </summary>
	private bool m_uiShown;

	public override void StartInitializationState()
	{
		m_UIContainer = base.gameObject.transform.Find("UI").gameObject;
		m_cameraControl = Object.FindObjectOfType<MenuCameraControl>();
		m_sceneController = Object.FindObjectOfType<LobbySceneController>();
		m_activityList = m_UIContainer.transform.GetComponentsInChildren<UIAppearStaggeredList>();
		Transform activityButton = m_requestBubble.transform.Find("Activity_Button");
		m_requestButtonAction = activityButton.GetComponent<FAGenericMessage>();
		m_requestButtonImage = activityButton.GetComponent<UISpriteSetter>();
	}

	public override void UpdateInitializationState()
	{
		m_fsm.ExecuteAction(0);
	}

	public override void StartPresentingState()
	{
		m_cameraControl.GoTo(MenuCameraControl.CameraState.CentredOut);
		m_uiShown = false;
	}

	public override void UpdatePresentingState()
	{
		// Nothing is shown until the camera move finishes.
		if (m_cameraControl.IsTweening())
		{
			return;
		}
		if (!m_uiShown)
		{
			m_UIContainer.SetActive(value: true);
			for (int i = 0; i < m_activityList.Length; i++)
			{
				m_activityList[i].ShowUI(show: true);
			}
			m_sceneController.SetDoorOpen(false, false);
			m_requestBubble.GetComponent<UIAppear>().ShowUI(show: true);
			m_uiShown = true;
		}
		for (int j = 0; j < m_activityList.Length; j++)
		{
			if (m_activityList[j].IsTweening())
			{
				return;
			}
		}
		m_fsm.ExecuteAction(2);
	}

	public void SetButtonStatus(Game.ActivityType in_type, bool in_enabled, UIButtonStatus.LockType in_lockType, bool in_completed)
	{
		if (in_type != Game.ActivityType.EVENT)
		{
			UIButtonStatus buttonStatus = m_activityButtonStatus[(int)in_type];
			if (buttonStatus != null)
			{
				buttonStatus.Enabled = in_enabled;
				buttonStatus.Lock = in_lockType;
				buttonStatus.Complete = in_completed;
			}
		}
		else
		{
			// The event is live only when enabled, unlocked and not completed. Otherwise its
			// attract animation and background image are off and the locked icon is shown.
			bool eventLive = in_enabled && in_lockType == UIButtonStatus.LockType.NONE && !in_completed;
			m_eventButton.GetComponent<UIButtonAnimation>().Attract = eventLive;
			m_eventButton.GetComponent<UnityEngine.UI.Image>().enabled = eventLive;
			m_eventButton.transform.Find("Icon").GetComponent<UISpriteSetter>().SetSprite(eventLive ? "Icon_SalonEvent01" : "Icon_SalonEvent_Locked");
		}
	}

	public void SetNextRequest(Game.ActivityType activity)
	{
		GlobalDirector.Service<AnalyticsService>().LogEvent("Thought_Bubble_Impression", "Scene", ActivityTypeUtils.ToSceneName(activity));
		// The message is "Bubble_" plus the activity's enum name in lower case.
		m_requestButtonAction.m_message = "Bubble_" + activity.ToString().ToLowerInvariant();
		m_requestButtonImage.SetSprite(ActivityTypeUtils.ToSpriteKey(activity));
	}

	public void SetCharacterSelectAvailable(bool in_available)
	{
		m_characterSelectButton.SetLocalInteractable(in_available);
	}
}
