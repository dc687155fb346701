using UnityEngine;

/// <summary>
/// Static implementation of the flow action push modal.
/// </summary>
public static class FAPushModalStatic
{
	/// <summary>
	/// Execute the specified in_state and in_pushType.
	/// </summary>
	/// <param name="in_state">In_state.</param>
	/// <param name="in_pushType">In_push type.</param>
    public static FlowActionResult Execute(FlowState in_state, FlowStateType in_pushType)
    {
        FlowService service  = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }
		
        // This is the shared static instance, so pushing one that is already on the stack is
        // refused by IsReadyForStatePush.
        FlowState       pushState   = FlowStateSet.GetStaticState(in_pushType);
        FlowTransaction transaction = new FlowTransaction();
		
		// The transaction is added to the caller before the push is checked, so a push that is
		// refused still leaves the transaction on in_state.
		in_state.AddTransaction(transaction);
		
        // The pushed state keeps the transaction so pop-and-push or pop-and-change actions can
        // later cancel it and queue follow-up commands.
        pushState.SetInvocationTransaction(transaction);
		
		if (service.IsReadyForStatePush(pushState))
		{
			service.PushState(pushState);
		
			return FlowActionResult.EXECUTED;
		}
		else
		{
			return FlowActionResult.NOT_EXECUTED;
		}
    }
}
