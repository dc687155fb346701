using UnityEngine;

/// <summary>
/// Static implementation of the flow action pop state.
/// </summary>
public static class FAPopStateStatic
{
	/// <summary>
	/// Execute the specified state.
	/// </summary>
	/// <param name="in_state">State.</param>
	public static FlowActionResult Execute(FlowState in_state)
    {
        FlowService service = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }
		
		// This pops the top of the stack, not in_state itself, so it assumes in_state is the
		// active stack state and that the stack is not empty.
		service.PopState();
        return FlowActionResult.EXECUTED;
    }
}
