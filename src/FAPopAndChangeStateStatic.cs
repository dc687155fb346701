/*
 * Pops or changes the active flow state toward the static state registered for the given type,
 * returning NOT_EXECUTED while the flow service is not READY. If the invoking state sits on a
 * different layer from the target, its invocation transaction is cancelled, a pop-and-change
 * command for the same type is registered under the CANCELLED state, and the state is popped. On
 * the same layer it changes to the target directly.
 */
using System;
using UnityEngine;

/// <summary>
/// Static implementation of FA Pop And Change State.
/// </summary>
public static class FAPopAndChangeStateStatic
{
    /// <summary>
    /// Execute the specified state and type.
    /// </summary>
    /// <param name="in_state">State.</param>
    /// <param name="in_type">Type.</param>
    public static FlowActionResult Execute(FlowState in_state, FlowStateType in_type)
    {
        FlowState changeState = FlowStateSet.GetStaticState(in_type);
        FlowStateLayer changeStateLayer = changeState.GetFlowStateLayer();
        FlowService service = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();
		
        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }
        
        if (in_state.GetFlowStateLayer() != changeStateLayer)
        {
            int           changeStateLayerIndex = service.GetLayerIndexInStack(changeStateLayer);
            FlowTransaction transaction = in_state.GetInvocationTransaction();
            
            if (transaction != null)
            {
                in_state.GetInvocationTransaction().Cancel();
                in_state.GetInvocationTransaction().AddStateCommand(FlowTransaction.State.CANCELLED, new FAPopAndChangeStateCommand(in_type));
            }
            
            service.PopState();
        }
        else
        {
            // A same-layer target already on top of the stack is left in place, and the call still
            // reports EXECUTED.
            if (changeState != service.GetActiveStackState())
            {
                service.ChangeState(changeState);
            }
        }
        
        return FlowActionResult.EXECUTED;
    }
}
