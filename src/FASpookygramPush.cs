/*
 * Pushes a standard-launch FSSpookygram through the flow service instead of changing state, and
 * always reports EXECUTED. The component and the static helper take the same path.
 */
using UnityEngine;

public class FASpookygramPush : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return FASpookygramPushStatic.Execute( in_state );
	}
}

public static class FASpookygramPushStatic
{
	public static FlowActionResult Execute( FlowState in_state )
	{
		in_state.GetFlowService().PushState( new FSSpookygram( FSSpookygram.LaunchPath.FROM_STANDARD ) );
		return FlowActionResult.EXECUTED;
	}
}
