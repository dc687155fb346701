/*
 * Adds the sticker held in the Sticker property to the image post being created. It does nothing
 * and returns NOT_EXECUTED when the state is not an FSSpookygramCreateImagePost or when no sticker
 * is set.
 */
using UnityEngine;

public class FASpookygramAddSticker : MonoBehaviour, IFlowActionMono
{
    public SpookygramSticker.Data Sticker { get; set; }

    public FlowActionResult Execute( FlowState in_state )
	{
		return Execute( in_state, Sticker );
	}

    public static FlowActionResult Execute( FlowState in_state, SpookygramSticker.Data in_sticker )
	{
		FSSpookygramCreateImagePost concreteState = in_state as FSSpookygramCreateImagePost;
		if( concreteState == null || in_sticker == null )
		{
			return FlowActionResult.NOT_EXECUTED;
		}

		concreteState.AddSticker( in_sticker );
		return FlowActionResult.EXECUTED;
	}
}
