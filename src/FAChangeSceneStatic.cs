using UnityEngine;

/// <summary>
/// Static implementation of the flow action change scene.
/// </summary>
public static class FAChangeSceneStatic
{
    /// <summary>
    /// Asks the flow service to leave this scene for in_scene.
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

        service.ChangeScene(in_scene);
        return FlowActionResult.EXECUTED_EXCLUSIVE;
    }
}

/// <summary>
/// Flow Action Change Scene Command: the change that follows an ad.
/// </summary>
public class FAChangeSceneCommand : IFlowActionCommand
{
    protected string m_scene;

    public FAChangeSceneCommand(string in_scene)
    {
        m_scene = in_scene;
    }

    public FlowActionResult Execute(FlowState in_state)
    {
        return FAChangeSceneStatic.Execute(in_state, m_scene);
    }
}
