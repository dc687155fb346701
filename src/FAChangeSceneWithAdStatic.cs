using UnityEngine;

/// <summary>
/// Static implementation of the flow action change scene with ad.
/// </summary>
public static class FAChangeSceneWithAdStatic
{
    /// <summary>
    /// Counts the scene change and hands the change to the ad service's transition ad, which
    /// changes to in_scene when it closes; with no ad shown, the scene changes at once.
    /// </summary>
    /// <param name="in_state">State.</param>
    /// <param name="in_scene">Scene name.</param>
    public static FlowActionResult Execute(FlowState in_state, string in_scene)
    {
        FlowService service = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        if (service.IsReadyForStateChange() == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }

        LordeRix.GlobalDirector.Service<StatService>().HandleEvent(AdService.k_sceneChangesKey);
        if (LordeRix.GlobalDirector.Service<AdService>().AdTransitionTriggerPoint(new FAChangeSceneCommand(in_scene)))
        {
            return FlowActionResult.EXECUTED;
        }

        return FAChangeSceneStatic.Execute(in_state, in_scene);
    }
}
