using System;
using UnityEngine;

/// <summary>
/// Flow Action Push state implementation.
/// </summary>
public class FAPushModal : MonoBehaviour, IFlowActionMono
{
    public string m_pushState; // The state to push onto the stack.
	
    private FlowStateType m_pushStateParsed;
	/// <summary>
	/// Awake this instance.
	/// </summary>
    private void Awake()
    {
        // Enum.Parse throws on a name that is not a FlowStateType member, so a bad inspector value
        // surfaces at Awake.
        m_pushStateParsed = (FlowStateType) Enum.Parse(typeof(FlowStateType), m_pushState);
    }
	
	/// <summary>
	/// Execute the specified state.
	/// </summary>
	/// <param name="in_state">State.</param>
	public FlowActionResult Execute(FlowState in_state)
    {
        return FAPushModalStatic.Execute(in_state, m_pushStateParsed);
    }
}
