/*
 * Replaces the current flow state with a standard-launch FSSpookygram and reports EXECUTED.
 */
using UnityEngine;

public class FASpookygramLaunchSpookygram : MonoBehaviour, IFlowActionMono
{
    public FlowActionResult Execute( FlowState state )
    {
		state.GetFlowService().ChangeState( new FSSpookygram( FSSpookygram.LaunchPath.FROM_STANDARD ) );
		return FlowActionResult.EXECUTED;
    }
}
