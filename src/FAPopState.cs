using System;

using UnityEngine;

/// <summary>
/// MonoBehaviour implementation of the Flow Action Pop State.
/// </summary>
public class FAPopState : MonoBehaviour, IFlowActionMono
{
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
	}
	
	/// <summary>
	/// Execute the specified state.
	/// </summary>
	/// <param name="in_state">State.</param>
	public FlowActionResult Execute(FlowState in_state)
	{
		// The pop does not depend on which component invoked it; in_state is passed through only
		// to match the interface.
		return FAPopStateStatic.Execute(in_state);
	}
}
