using UnityEngine;

/// <summary>
/// Engagement target; it is told when the flow service gives up after its retries.
/// </summary>
public interface IFlowServiceExternalEngage
{
    string GetName();

    /**
     * Sent when flow service force disengages in case that push notifications triggered the engage and failed after retry count to get to the flow you want to get to.
     */
    void OnForcedDisengage();
}
