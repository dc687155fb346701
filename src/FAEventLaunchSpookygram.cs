/*
 * Switches the flow to a Spookygram state launched from the event that returns to character select
 * on close. It queues an event-validation intent first, and adds a giftbox modal intent only when
 * an event reward remains.
 */
using LordeRix;
using UnityEngine;

public class FAEventLaunchSpookygram : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState state)
	{
		FSSpookygram spookygramState = new FSSpookygram(goToCharSelectOnClose: true, FSSpookygram.LaunchPath.FROM_EVENT);
		spookygramState.AddFAIntent(new FAValidateEventCommand());
		if (EventRewardMetadata.GetInstance().GetNextEventReward() != null)
		{
			spookygramState.AddFAIntent(new FAPushModalCommand(FlowStateType.EVENT_GIFTBOX));
		}
		state.GetFlowService().ChangeState(spookygramState);
		return FlowActionResult.EXECUTED;
	}
}
