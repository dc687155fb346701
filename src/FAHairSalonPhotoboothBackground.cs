/*
 * Advances the first PhotoboothBackground found in the scene to its next background. It returns
 * NOT_EXECUTED when the scene has none; the passed state is not used.
 */
using UnityEngine;

public class FAHairSalonPhotoboothBackground : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState in_state)
	{
		return StaticExecute(in_state);
	}

	public static FlowActionResult StaticExecute(FlowState in_currentState)
	{
		PhotoboothBackground photoboothBackground = Object.FindObjectOfType<PhotoboothBackground>();
		if ((bool)photoboothBackground)
		{
			photoboothBackground.Next();
			return FlowActionResult.EXECUTED;
		}
		return FlowActionResult.NOT_EXECUTED;
	}
}
