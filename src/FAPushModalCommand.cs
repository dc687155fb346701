using System;
using UnityEngine;

/// <summary>
/// Flow Action Push Modal Command implementation.
/// </summary>
public class FAPushModalCommand : IFlowActionCommand
{
    /// <summary>
    /// The type is stored rather than a state instance, and it is resolved through the static state
    /// set when the command executes.
    /// </summary>
    protected FlowStateType m_pushType;
    public FAPushModalCommand(FlowStateType in_type)
    {
        m_pushType = in_type;
    }

    /// <summary>
    /// Execute the specified state.
    /// </summary>
    /// <param name="in_state">State.</param>
    public FlowActionResult Execute(FlowState in_state)
    {
        return FAPushModalStatic.Execute(in_state, m_pushType);
    }
}
