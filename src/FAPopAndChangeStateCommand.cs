using UnityEngine;

/// <summary>
/// Flow Action Pop And Change State Command.
/// </summary>
public class FAPopAndChangeStateCommand : IFlowActionCommand
{
    protected FlowStateType m_changeType;

    public FAPopAndChangeStateCommand(FlowStateType in_type)
    {
        m_changeType = in_type;
    }

    public FlowActionResult Execute(FlowState in_state)
    {
        return FAPopAndChangeStateStatic.Execute(in_state, m_changeType);
    }
}
