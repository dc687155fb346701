/// <summary>
/// Commits a chosen character as the active customer. The command only stores the character. The
/// static Execute tells the tutorial bank a character was selected, activates the customer in the
/// game, logs a selection event and a loop step, then moves to MainMenu through the ad-aware scene
/// change. It always returns EXECUTED.
/// </summary>
public class FASelectCharacterCommand : IFlowActionCommand
{
	Characters m_character;

	public FASelectCharacterCommand( Characters character )
	{
		m_character = character;
	}

	public FlowActionResult Execute( FlowState in_state )
	{
		return FASelectCharacterStatic.Execute( in_state, m_character );
	}
}

public static class FASelectCharacterStatic
{
	
	public static FlowActionResult Execute( FlowState in_state, Characters character )
	{
		TutorialBank.GetInstance().ProcessMessage( "CharacterSelected" );

		string eventName = CharacterUtils.CharacterToName(character);
		LordeRix.GlobalDirector.Service<GameService>().GetGame().ActivateCustomer( character );

		AnalyticsService analytics = LordeRix.GlobalDirector.Service<AnalyticsService>();
		analytics.LogEvent("Character_Selection", new object[]{"Unlock_Click", eventName});
        analytics.LogLoopStepEvent( AnalyticsService.LoopSteps.CHAR_SELECT, false );

		FAChangeSceneWithAdStatic.Execute( in_state, "MainMenu" );

		return FlowActionResult.EXECUTED;
	}
}
