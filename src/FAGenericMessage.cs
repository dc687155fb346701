using UnityEngine;

/// <summary>
/// MonoBehaviour implementation of the flow action generic message: a button that sends
/// m_message to the state that owns its UI.
/// </summary>
public class FAGenericMessage : MonoBehaviour, IFlowActionMono
{
    public string m_message;

    /// <summary>
    /// Execute the specified state.
    /// </summary>
    /// <param name="in_state">State.</param>
    public FlowActionResult Execute(FlowState in_state)
    {
        return FAGenericMessageStatic.Execute(in_state, m_message);
    }
}
