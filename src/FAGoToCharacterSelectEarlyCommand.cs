/*
 * Ends the current customer early. It completes the customer, saves, resets the analytics loop and
 * loads the CharacterSelect scene, returning EXECUTED_EXCLUSIVE rather than EXECUTED. The command
 * class only forwards to the static helper.
 */
using LordeRix;

public class FAGoToCharacterSelectEarlyCommand : IFlowActionCommand
{
	public FlowActionResult Execute(FlowState in_state)
	{
		return FAGoToCharacterSelectEarlyStatic.Execute(in_state);
	}
}
public static class FAGoToCharacterSelectEarlyStatic
{
	public static FlowActionResult Execute(FlowState in_state)
	{
		GameService gameService = GlobalDirector.Service<GameService>();
		gameService.GetGame().CompleteCustomer();
		gameService.SaveGame();
		AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
		analyticsService.ResetLoop();
		in_state.GetFlowService().ChangeScene("CharacterSelect");
		return FlowActionResult.EXECUTED_EXCLUSIVE;
	}
}
