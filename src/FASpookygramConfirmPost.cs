/*
 * Confirms the post being built when the current state implements IFSSpookygramCreatePost, and
 * then returns EXECUTED_EXCLUSIVE. For any other state it does nothing and returns NOT_EXECUTED.
 */
using UnityEngine;

public class FASpookygramConfirmPost : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return StaticExecute( in_state );
	}

	public static FlowActionResult StaticExecute( FlowState in_state )
	{
		IFSSpookygramCreatePost state = in_state as IFSSpookygramCreatePost;
		if(state == null)
		{
			return FlowActionResult.NOT_EXECUTED;
		}

		state.ConfirmPost();

		return FlowActionResult.EXECUTED_EXCLUSIVE;
	}
}
