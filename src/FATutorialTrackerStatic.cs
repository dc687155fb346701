/*
 * Forwards a flow message to the tutorial bank and always reports it executed.
 */
using LordeRix;

public static class FATutorialTrackerStatic
{
	public static FlowActionResult Execute(FlowState in_currentState, string in_message)
	{
		TutorialBank.GetInstance().ProcessMessage(in_message);

		return FlowActionResult.EXECUTED;
	}
}
