/*
 * Creates a screen flash. With QuickFlash set, the flash is killed straight after it is created.
 */
using UnityEngine;

public class FAFlash : MonoBehaviour, IFlowActionMono
{
	public bool QuickFlash;

	public FlowActionResult Execute(FlowState in_flowstate)
	{
		FlashEffect.CreateFlash();
		if (QuickFlash)
		{
			FlashEffect.KillFlash();
		}
		return FlowActionResult.EXECUTED;
	}
}
