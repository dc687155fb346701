/*
 * Flow state for the credits screen on the main layer. Its UI is found already in the scene rather
 * than instantiated, and a "close" message is routed to a pop-state command.
 */
using UnityEngine;
using LordeRix;

public class FSCredits : FSGMAD
{
    private const string k_name = "Credits";
    private UILobbyCredits m_UIBase = null;
    public FSCredits() : base(FlowStateType.CREDITS, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        m_MAD.Add("close", new FAPopStateCommand());
    }

    public override bool AcquireUIFromScene()
    {
        // Takes the first active UILobbyCredits in the loaded scenes and passes this state to its
        // Initialize. The result is true only when that lookup returned an object.
        m_UIBase = GameObject.FindObjectOfType<UILobbyCredits>();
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

    public override void StartPresentingState()
    {
        base.StartPresentingState();
    }
}
