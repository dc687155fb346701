/// <summary>
/// Base class for activity flow states that save the active customer and then leave the scene. When
/// an activity UI has been assigned, validation progress and the validate-button pulse are
/// forwarded to it. The "finish" and "validate" messages both run FinishAndGoToLobby, which calls
/// the subclass's SaveCustomer and loads MainMenu through the ad-aware scene change.
/// FinishAndGoToNextActivity also updates game progress and loads the scene for the active
/// customer's requested activity.
/// </summary>
public abstract class FSActivity:FlowState
{
	public const string k_finishCommand = "finish";
	protected UIActivity m_activityUI;

	public bool SetValidationProgress(float in_progress)
	{
		if(m_activityUI != null)
		{
			return m_activityUI.SetValidationProgress(in_progress);
		}
		return false;
	}

	public void PulseValidateButton()
	{
		if(m_activityUI != null)
		{
			m_activityUI.PulseValidateButton();
		}
	}

	public override FlowActionResult HandleGenericMessage (string in_message)
	{
		if( in_message == k_finishCommand )
		{
			if (FinishAndGoToLobby())
			{
				return FlowActionResult.EXECUTED;
			}
			return FlowActionResult.NOT_EXECUTED;
		}
		else if (in_message == "validate")
		{
			if (FinishAndGoToLobby())
			{
				return FlowActionResult.EXECUTED;
			}
			
			return FlowActionResult.NOT_EXECUTED;
		}

		return FlowActionResult.NO_ACTION;
	}

	public virtual void OnProgressMessage(int in_percent)
	{
		// The tutorial message is the state name joined to the percent, so a state named HairSalon
		// at 50 percent sends "HairSalon_50".
		TutorialBank.GetInstance().ProcessMessage(m_name+"_"+in_percent.ToString());
	}

	//------------------------------
	// Protected Methods
	protected virtual bool FinishAndGoToLobby()
	{
		SaveCustomer();

		FAChangeSceneWithAdStatic.Execute(this, "MainMenu" );
		return true;
	}
	
	protected virtual bool FinishAndGoToNextActivity()
	{
		Game game = LordeRix.GlobalDirector.Service<GameService>().GetGame();
		game.UpdateProgress ();
		SaveCustomer();
		
		string sceneToLoad = ActivityTypeUtils.ToSceneName( game.GetActiveCustomer().RequestedActivity );

		if(game.GetActiveCustomer().RequestedActivity == Game.ActivityType.EVENT)
		{
			// FSEventMain ends this split event when it starts presenting, so the split covers the
			// load into the event scene.
			LordeRix.GlobalDirector.Service<AnalyticsService>().StartSplitEvent("Main_Event_Entry", "Entry_Source", "guided_from_loop");
		}
		FAChangeSceneWithAdStatic.Execute( this, sceneToLoad );
		
		return true;
	}
	
	protected abstract bool SaveCustomer();
}
