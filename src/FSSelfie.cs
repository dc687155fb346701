/*
 * Selfie flow state on the main layer whose UI is found in the scene. A face-recognition session
 * starts when the state comes to the foreground and stops when it goes to the background. The
 * "finish" message saves the game and returns to MainMenu. The "validate" message saves and loads
 * the scene for the active customer's requested activity. Both scene changes go through the
 * ad-aware helper.
 */
using System;

using UnityEngine;
using LordeRix;

public class FSSelfie : FlowState
{
	const string k_name					= "Selfie";
	
	
	public FSSelfie()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);
		
		m_selfieUI = UnityEngine.Object.FindObjectOfType<UISelfie>();
		m_ui = m_selfieUI;
		// The UI is initialized only when it exists in the scene.
		if( m_ui != null )
		{
			m_ui.Initialize( this );

		}

		m_fsm.Start();
	}
	
	
	//------------------------------
	// Overriden Public Methods
	public override bool	AllowOtherStatesToPresentDuringDismissal()	{ return true; }
	public override FlowStateType GetFlowStateType() 			{ return FlowStateType.SELFIE; }
	public override FlowStateLayer GetFlowStateLayer() 			{ return FlowStateLayer.MAIN; }
	
	//------------------------------
	// Public Methods
	public bool SetValidationProgress( float progress ) { return m_selfieUI.SetValidationProgress(progress); }
	//------------------------------
	// Overriden Unprotected Methods
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if( in_message == "finish" )
		{
			LordeRix.GlobalDirector.Service<GameService>().SaveGame();
			FAChangeSceneWithAdStatic.Execute(this, "MainMenu" );
			return FlowActionResult.EXECUTED;
		}
		else if (in_message == "validate")
		{
			GameService gameService = LordeRix.GlobalDirector.Service<GameService>();
			Game game = gameService.GetGame();
			// The target scene is worked out before saving, from the active customer's requested
			// activity.
			string sceneToLoad = ActivityTypeUtils.ToSceneName(game.GetActiveCustomer().RequestedActivity);
			gameService.SaveGame();
			FAChangeSceneWithAdStatic.Execute(this, sceneToLoad);
			return FlowActionResult.EXECUTED;
		}
		
		return FlowActionResult.NO_ACTION;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override FlowActionResult HandleBackCommand()
	{
		return BackCommandUtils.BackCommandReturnToLobbyStyle(GetFlowService(), this);
	}

	public override void StartForegroundingState ()
	{
		FaceRecognitionService recService = LordeRix.LocalDirector.GetInstance().GetService<FaceRecognitionService>();
		recService.StartSession();
	}

	public override void StartBackgroundingState ()
	{
		FaceRecognitionService recService = LordeRix.LocalDirector.GetInstance().GetService<FaceRecognitionService>();
		// Passing false to StopSession ends the session each time the state is backgrounded.
		recService.StopSession(false);
	}

	//------------------------------
	// Members
	UISelfie m_selfieUI;
}
