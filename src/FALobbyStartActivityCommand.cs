/*
 * Holds an activity and whether a customer request started it, so the lobby can queue the start as
 * a flow command that goes through the scene transition ad.
 */
using UnityEngine;

/// <summary>
/// Flow Action Lobby Start Activity Command.
/// </summary>
public class FALobbyStartActivityCommand : IFlowActionCommand
{
    protected Game.ActivityType m_activity;
    protected bool m_fromRequest;

    public FALobbyStartActivityCommand(Game.ActivityType in_activity, bool in_fromRequest = false)
    {
        m_activity = in_activity;
        m_fromRequest = in_fromRequest;
    }

    public FlowActionResult Execute(FlowState in_state)
    {
        // Yields NOT_EXECUTED while the flow service is not ready for a state change.
        return FALobbyStartActivityStatic.Execute(in_state, m_activity, m_fromRequest);
    }
}
