/// <summary>
/// Runs a modal dialog state built from a prefab that shows the activity the active customer has
/// requested. When the UI is instantiated, it reads that activity once from the game service and
/// passes it to the dialog. The "gotorequest" message then starts the same activity from the lobby.
/// Every other message goes to the base class.
/// </summary>
public class FSUnlockEventInstruction : FlowState
{
    private const string k_name = "UnlockEventInstruction";
    private const string k_UIPrefab = "Prefabs/UI/UIUnlockEventInstruction";

    private UIUnlockEventInstruction m_dialog;
    private Game.ActivityType m_requestedActivity;

    public FSUnlockEventInstruction()
    {
        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;
        CommonSetup(false);
        m_fsm.Start();
    }

    public override FlowStateType GetFlowStateType()
    {
        return FlowStateType.EVENT_UNLOCK_INSTRUCTION;
    }

    public override FlowStateLayer GetFlowStateLayer()
    {
        return FlowStateLayer.MODAL;
    }

    public override string GetUIPrefabPath()
    {
        return k_UIPrefab;
    }

    public override bool InstantiateUI()
    {
        // The requested activity is read only once the base has instantiated the UI. The captured
        // value is used later by "gotorequest".
        bool bRet = base.InstantiateUI();
        if (bRet) {
            m_dialog = m_ui as UIUnlockEventInstruction;
            m_requestedActivity = LordeRix.GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().RequestedActivity;
            m_dialog.SetActivity(m_requestedActivity);
        }
        // Success depends on the cast. A prefab whose UI is not a UIUnlockEventInstruction counts
        // as a failed instantiation.
        return m_dialog != null;
    }

    public override FlowActionResult HandleGenericMessage(string message)
    {
        if (message == "gotorequest") {
            // Starts the activity captured at instantiation, not one read again now.
            return FALobbyStartActivityStatic.Execute(this, m_requestedActivity, false);
        }

        return base.HandleGenericMessage(message);
    }
}
