/*
 * Completes the active customer's event. It logs completion analytics, resets the analytics loop,
 * validates the EVENT activity, completes the customer, reaches the rate-us satisfaction point and
 * saves the game. Loop_Guided_Completion is logged only when no customers have been served yet,
 * and this count is read before CompleteCustomer runs.
 */
using LordeRix;

public static class FAValidateEventStatic
{
    public static FlowActionResult Execute( FlowState in_state )
	{
		GameService gameService = GlobalDirector.Service< GameService >();
		AnalyticsService analytics = GlobalDirector.Service< AnalyticsService >();
		if (gameService.GetGame().CustomersServed == 0)
		{
			analytics.LogEvent("Loop_Guided_Completion");
		}
        analytics.LogLoopStepEvent( AnalyticsService.LoopSteps.COMPLETED_EVENT, false );
        analytics.LogLoopStepEvent( AnalyticsService.LoopSteps.COMPLETED_LOOP, false );
		analytics.LogEvent("EVENT_Completion");
		analytics.ResetLoop();

		gameService.GetGame().GetActiveCustomer().GetActivity( Game.ActivityType.EVENT ).Validate();
        gameService.GetGame().CompleteCustomer();

		// rate us event for events
		GlobalDirector.Service<PSDKService>().OnRateUsSmallSatisfactionPointReached();

		gameService.SaveGame();

        return FlowActionResult.EXECUTED;
	}
}
