using LordeRix;
using UnityEngine;

public class FAEventLaunchSpookygram : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState state)
	{
		FSSpookygram fSSpookygram = new FSSpookygram(goToCharSelectOnClose: true, FSSpookygram.LaunchPath.FROM_EVENT);
		// The event is validated when the new state runs, before any gift box appears.
		fSSpookygram.AddFAIntent(new FAValidateEventCommand());
		// A gift box modal is queued only when another event reward remains.
		if (EventRewardMetadata.GetInstance().GetNextEventReward() != null)
		{
			fSSpookygram.AddFAIntent(new FAPushModalCommand(FlowStateType.EVENT_GIFTBOX));
		}
		state.GetFlowService().ChangeState(fSSpookygram);
		return FlowActionResult.EXECUTED;
	}
}
