using UnityEngine;

/// <summary>
/// Static implementation of the flow action web link.
/// </summary>
public static class FAWeblinkStatic
{
    /// <summary>
    /// Opens the supplied url.
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="url">Url to open.</param>
    public static FlowActionResult Execute(FlowState state, string url)
    {
        // This always reports EXECUTED and does not wait for the transition gate, so a link can
        // open even mid-transition.
        Application.OpenURL(url);
        return FlowActionResult.EXECUTED;
    }
}
