using UnityEngine;
/// <summary>
/// Static implementation of FA pop and push stae.
/// </summary>
public static class FAPopAndPushStateStatic
{
	/// <summary>
	/// Execute the specified state.
	/// </summary>
	/// <param name="in_state">State.</param>
    public static FlowActionResult Execute(FlowState in_state, FlowStateType toPushType)
    {
        FlowService      service    = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }

        // The push is only queued when this state was opened through a transaction, so it runs
        // when that transaction reaches the CANCELLED state; with no transaction only the pop
        // happens.
        FlowTransaction transaction = in_state.GetInvocationTransaction();
		
        if (transaction != null)
        {
            in_state.GetInvocationTransaction().Cancel();
            in_state.GetInvocationTransaction().AddStateCommand(FlowTransaction.State.CANCELLED, new FAPushModalCommand(toPushType));
        }

        // The pop runs after the command is registered, so the queued push is already in place
        // when the transaction is resolved.
        service.PopState();

        return FlowActionResult.EXECUTED;
    }
}
