/*
 * Applies a stored clothing id to the current dress-up state. SetDressUpId must run before
 * Execute, which casts the current flow state to FSDressUp and returns that state's ApplyClothing
 * result.
 */
using UnityEngine;

public class FADressUpApplyClothing : MonoBehaviour, IFlowActionMono, IFADressUpApply
{
	private string m_clothing;

	public void SetDressUpId(string dressUpId)
	{
		m_clothing = dressUpId;
	}

	public FlowActionResult Execute(FlowState state)
	{
		return FADressUpApplyClothingStatic.Execute(state, m_clothing);
	}

	public static class FADressUpApplyClothingStatic
	{
		public static FlowActionResult Execute(FlowState currentState, string clothing)
		{
			FSDressUp dressUpState = currentState as FSDressUp;
			return dressUpState.ApplyClothing(clothing, true);
		}
	}
}
