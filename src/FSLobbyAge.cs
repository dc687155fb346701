/*
 * Modal age prompt shown over the main lobby. The user spins a carousel, and the "setAge" message
 * stores the chosen age with the PSDK service. It logs an analytics event when the user is over
 * the COPPA limit, shows banner ads and pops the modal. Back presses are ignored here.
 */
using UnityEngine;
using LordeRix;

public class FSLobbyAge : FSGeneric
{
	private const string k_name = "Lobby Age";
	
	private UILobbyAge m_uiLobbyAge;

	public FSLobbyAge():base(FlowStateType.LOBBY_MAIN,
	                         FlowStateLayer.MODAL,
	                         k_name) 
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		// NOTE: because this flow state pops up as a modal _on top_ of the main lobby state, its owner/parent must be the LOBBY_MAIN state.
	}

	public override bool AcquireUIFromScene()
	{
		m_uiLobbyAge = GameObject.FindObjectOfType<UILobbyAge>();
		m_uiLobbyAge.Initialize(this);
		m_ui = m_uiLobbyAge;
		return m_uiLobbyAge != null;
	}

	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}

	public override bool RequireCurtainClosedForPresent()
	{
		return false;
	}

	public override void StartPresentingState()
	{
		base.StartPresentingState();
		m_uiLobbyAge.SpinCarousel();
	}

	public override void UpdatePresentingState()
	{
		FlowStateProgress result = m_ui.Present(); 

		// Presenting ends with action 2 only once the UI is done presenting and the carousel has
		// stopped, so the spin started in StartPresentingState plays out first.
		if (result == FlowStateProgress.COMPLETE && 
			m_uiLobbyAge.GetState() != UILobbyAge.State.SPINNING)
		{
			m_fsm.ExecuteAction(2);
		}
	}

	public override void StartActiveState()
	{
		base.StartActiveState();
		TutorialBank.GetInstance().ProcessMessage("FSLobbyAge");
	}

	

	public override void UpdateActiveState()
	{
		base.UpdateActiveState();
		// Press, drag and release go to the carousel. The release check is separate from the press
		// and drag checks, so a press and a release in the same frame both reach the UI.
		if(Input.GetMouseButtonDown(0))
		{
			m_uiLobbyAge.OnInputDown(Input.mousePosition);
		}
		else if(Input.GetMouseButton(0))
		{
			m_uiLobbyAge.OnInputDragged(Input.mousePosition);
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			m_uiLobbyAge.OnInputUp(Input.mousePosition);
		}
	}

	public override void UniversalUpdate()
	{
		if (m_uiLobbyAge != null)
			m_uiLobbyAge.UpdateUniversal();
	}

	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		switch(in_message){
		case "setAge":
			int selectedAge = m_uiLobbyAge.GetSelectedAge();
			// An age of zero or below means nothing is selected, so the message is refused and the
			// modal stays.
			if(selectedAge > 0){
				PSDKService psdk = GlobalDirector.Service<PSDKService>(); 
				psdk.SetUserAge(selectedAge);

				if(psdk.IsUserOverCoppaLimit())
				{
					GlobalDirector.Service<AnalyticsService>().LogEvent ("Social_Share_Enabled");
				}

				psdk.ShowBannerAds();
				m_flowService.PopState();
				return FlowActionResult.EXECUTED;
			}else{
				return FlowActionResult.NOT_EXECUTED;
			}
		}

		return FlowActionResult.NOT_EXECUTED;
	}

	public override FlowActionResult HandleBackCommand ()
	{
		return FlowActionResult.NO_ACTION;
	}
}
