using UnityEngine;
using LordeRix;

/// <summary>
/// Help screen; its UI already sits in the scene, and "close" pops the state.
/// </summary>
public class FSHelp : FSGMAD
{
    private const string k_name = "Help";
    private UILobbyHelp m_UIBase = null;
    public FSHelp() : base(FlowStateType.HELP, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        m_MAD.Add("close", new FAPopStateCommand());
    }

    public override bool AcquireUIFromScene()
    {
        m_UIBase = GameObject.FindObjectOfType<UILobbyHelp>();
        m_UIBase.Initialize(this);

        m_ui = m_UIBase;

        return m_UIBase != null;
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }
}
