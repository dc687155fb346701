using UnityEngine;

/// <summary>
/// Static implementation of the flow action change scene with ad.
/// </summary>
public static class FAChangeSceneWithAdStatic
{
    /// <summary>
    /// Shows the scene transition ad, which changes to in_scene when it closes; with no ad shown,
    /// the scene changes at once.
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

        PSDKService psdkService = LordeRix.GlobalDirector.Service<PSDKService>();
        if (psdkService != null && psdkService.ShowLocationAd(PSDKService.PSDKLocation.sceneTransitions, new FAChangeSceneCommand(in_scene)))
        {
            return FlowActionResult.EXECUTED;
        }

        return FAChangeSceneStatic.Execute(in_state, in_scene);
    }
}
