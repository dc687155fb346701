using LordeRix;
using UnityEngine;

public class FACompleteActivities : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState in_flowState)
	{
		Game game = GlobalDirector.Service<GameService>().GetGame();
		// Validates every activity of the active customer, whatever their current state.
		foreach (Game.Activity value in game.GetActiveCustomer().Activities.Values)
		{
			value.Validate();
		}
		return FlowActionResult.EXECUTED;
	}
}
