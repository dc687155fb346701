/*
 * Flow state for the lobby information screen, with its UI found in the scene. Three messages are
 * routed: "help" and "credits" push the HELP and CREDITS states as modals, and "close" pops the
 * state.
 */
using UnityEngine;
using LordeRix;

public class FSInformation : FSGMAD
{
    private const string k_name = "Information";
    private UILobbyInformation m_lobbyInformationUI;
    public FSInformation () : base(FlowStateType.INFORMATION, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        m_MAD.Add("help", new FAPushModalCommand(FlowStateType.HELP));
        m_MAD.Add("credits", new FAPushModalCommand(FlowStateType.CREDITS));
        m_MAD.Add("close", new FAPopStateCommand ());
    }

    public override bool AcquireUIFromScene()
    {
        // Uses the same in-scene lookup as the other lobby states. The first active
        // UILobbyInformation is given this state and stored as the generic m_ui, and whether it
        // was found becomes the result.
        m_lobbyInformationUI = GameObject.FindObjectOfType<UILobbyInformation>();
        m_lobbyInformationUI.Initialize(this);

        m_ui = m_lobbyInformationUI;

        return m_lobbyInformationUI != null;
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
