/*
 * Calls Validate on every activity of the game's active customer and always reports the action as
 * executed.
 */
using LordeRix;
using UnityEngine;

public class FACompleteActivities : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState in_flowState)
	{
		Game game = GlobalDirector.Service<GameService>().GetGame();
		foreach (Game.Activity activity in game.GetActiveCustomer().Activities.Values)
		{
			activity.Validate();
		}
		return FlowActionResult.EXECUTED;
	}
}
