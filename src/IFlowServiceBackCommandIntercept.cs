using UnityEngine;


/// <summary>
/// Return true to consume a back command before any flow state sees it.
/// </summary>
public interface IFlowServiceBackCommandIntercept
{
    /// <summary>
    /// Sent when a 'back' command has been received but before
    /// it has been dispatched to a flow state. This is to enable
    /// 'side-channel' functionality to intercept the back command
    /// and attempt to handle it in another way that is not
    /// part of the normal flow state system.
    /// </summary>
    /// <returns>True if the command was handled and should not be passed
    /// on to any flow states, false if the command is still valid for
    /// usage by the flow section.</returns>
    bool HandleBackCommand();
}
