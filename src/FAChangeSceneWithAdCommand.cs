using UnityEngine;

/// <summary>
/// Flow Action Change Scene With Ad Command.
/// </summary>
public class FAChangeSceneWithAdCommand : IFlowActionCommand
{
    protected string m_scene;

    public FAChangeSceneWithAdCommand(string in_scene)
    {
        m_scene = in_scene;
    }

    public FlowActionResult Execute(FlowState in_state)
    {
        return FAChangeSceneWithAdStatic.Execute(in_state, m_scene);
    }
}
