using UnityEngine;

/// <summary>
/// Static implementation of the lobby's start activity action.
/// </summary>
public static class FALobbyStartActivityStatic
{
    /// <summary>
    /// Leaves the lobby for the activity's scene, through the scene transition ad.
    /// </summary>
    /// <param name="in_state">State.</param>
    /// <param name="in_activity">The activity to start.</param>
    /// <param name="in_fromRequest">True when started from the customer's request bubble rather
    /// than an activity button; both start the same activity.</param>
    public static FlowActionResult Execute(FlowState in_state, Game.ActivityType in_activity, bool in_fromRequest)
    {
        return FAChangeSceneWithAdStatic.Execute(in_state, in_activity.ToSceneName());
    }
}
