/*
 * Main-layer hub of the event scene, whose UI is already placed in the scene rather than built
 * from a prefab. The "photo" message logs a loop step and pushes the event photo screen as a
 * modal. The "finish" message goes back to MainMenu through the ad-aware scene change. Presenting
 * ends the "Main_Event_Entry" split started by FSActivity, logs entry into the event and starts
 * the event music. Back uses the shared return-to-lobby handling.
 */
using System;

public class FSEventMain:FSGeneric
{
	const string k_name = "Event_Main";
	UIEventMain m_uiBase;
	
	public FSEventMain():base(FlowStateType.EVENT_MAIN, FlowStateLayer.MAIN, k_name)
	{
		m_uiAcquisitionMethod = FlowState.UIAcquisitionMethod.IN_SCENE;
	}
	
	public override bool AcquireUIFromScene ()
	{
		//Get the UI view and find it in the scene
		m_uiBase = UnityEngine.Object.FindObjectOfType<UIEventMain>();
		// The state is handed to the UI so the UI can send its messages to this state.
		m_uiBase.Initialize(this);
		
		m_ui = m_uiBase;
		return m_uiBase != null;
	}

	//------------------------------
	// Overriden Unprotected Methods
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		switch( in_message )
		{
		case "photo":
			LordeRix.GlobalDirector.Service<AnalyticsService>().LogLoopStepEvent(AnalyticsService.LoopSteps.TAKE_PHOTO, true);
			// The result of the push is returned, so the caller sees whether the modal was
			// actually opened.
			return FAPushModalStatic.Execute( this, FlowStateType.EVENT_PHOTO );
		case "finish": 
			return FAChangeSceneWithAdStatic.Execute(this, "MainMenu" );
		}
		
		// Unhandled messages return NOT_EXECUTED here, not NO_ACTION as several other states do.
		return FlowActionResult.NOT_EXECUTED;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override bool	AllowOtherStatesToPresentDuringDismissal()	{ return false; }
	public override bool	RequireCurtainClosedForPresent()			{ return false; }

	public override void StartPresentingState()
	{
		base.StartPresentingState();
		LordeRix.GlobalDirector.Service<AnalyticsService>().EndSplitEvent("Main_Event_Entry");
		LordeRix.GlobalDirector.Service<AnalyticsService>().LogLoopStepEvent(AnalyticsService.LoopSteps.ENTER_EVENT, true);
		LordeRix.GlobalDirector.Service<MusicService>().PlayMusic("Music_EventTheme");
	}

	public override void StartPresentedState()
	{
		LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("UI_EventSelect",0);
	}

	public override FlowActionResult HandleBackCommand()
	{
		return BackCommandUtils.BackCommandReturnToLobbyStyle(GetFlowService(), this);
	}
}
