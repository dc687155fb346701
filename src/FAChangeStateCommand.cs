using UnityEngine;

/// <summary>
/// Flow Action Change State Command: replaces the active state with the static state of a type.
/// </summary>
public class FAChangeStateCommand : IFlowActionCommand
{
    protected FlowStateType m_changeType;

    public FAChangeStateCommand(FlowStateType in_type)
    {
        m_changeType = in_type;
    }

    public FlowActionResult Execute(FlowState in_state)
    {
        FlowService service = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }

        service.ChangeState(FlowStateSet.GetStaticState(m_changeType));
        return FlowActionResult.EXECUTED;
    }
}
