using System;
using UnityEngine;
/// <summary>
/// Flow Action Pop State Command.
/// </summary>
public class FAPopStateCommand : IFlowActionCommand
{
	/// <summary>
	/// Execute the pop transaction in the context of supplied state.
	/// </summary>
	/// <param name="in_state">the FlowState that is invoking the transaction.</param>
	public FlowActionResult Execute(FlowState in_state)
	{
		// This shares one code path with the MonoBehaviour action, so both refuse to pop while a
		// transition or scene exit is in progress.
		return FAPopStateStatic.Execute(in_state);
	}
}
