using UnityEngine;


/// <summary>
/// Implemented by actions that run when a flow state becomes active.
/// </summary>
public interface IFlowAction
{
    /// <summary>
    /// Performs an action as defined by the flow viewer for
    /// a state that has just been assigned as active.
    /// </summary>
    /// <returns>The result of the execution. Should be one of the
    /// values in the FlowActionResult enum.</returns>
    FlowActionResult Execute( FlowState in_state );
}
