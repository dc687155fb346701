using UnityEngine;

/// <summary>
/// Static implementation of the flow action generic message.
/// </summary>
public static class FAGenericMessageStatic
{
    /// <summary>
    /// Hands the message to the state, which decides what it means.
    /// </summary>
    /// <param name="in_state">State.</param>
    /// <param name="in_message">Message.</param>
    public static FlowActionResult Execute(FlowState in_state, string in_message)
    {
        return in_state.HandleGenericMessage(in_message);
    }
}
