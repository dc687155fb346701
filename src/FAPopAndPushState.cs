using System;
using UnityEngine;

public class FAPopAndPushState : MonoBehaviour, IFlowActionMono
{
	/// <summary>
	/// This must match a FlowStateType member name exactly, including case.
	/// </summary>
	public string m_pushState; 			// The state to push once current popped.

	private FlowStateType m_pushStateParsed;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Enum.Parse throws on a name that is not a FlowStateType member, so a mistyped inspector
		// value fails here at Awake rather than at Execute.
		m_pushStateParsed = (FlowStateType) Enum.Parse(typeof(FlowStateType), m_pushState);
	}

	/// <summary>
	/// Execute the specified state.
	/// </summary>
	/// <param name="in_state">State.</param>
	public FlowActionResult Execute(FlowState in_state)
    {
        return FAPopAndPushStateStatic.Execute(in_state, m_pushStateParsed);
    }
}
