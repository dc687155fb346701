/*
 * Modal flow state for a one-button dialog. The constructor stores title and body text keys with
 * optional injection strings, and InstantiateUI creates the dialog prefab and hands them to
 * UIOkDialog.Setup. The result goes back through the invocation transaction: a "confirm" message
 * approves it, and dismissing the state while it is still pending denies it. This way the caller
 * gets an answer whichever way the dialog closes.
 */
using UnityEngine;
using LordeRix;

public class FSOkDialog : FlowState
{
    private const string k_name = "OkDialog";
    private const string k_UIPrefab = "Prefabs/UI/UIOkDialog";
    private UIOkDialog m_dialog = null;

    private string m_titleTextKey;
    private string m_bodyTextKey;
    private string[] m_titleInjectionText;
    private string[] m_bodyInjectionText;

    public FSOkDialog(string titleTextKey, string bodyTextKey, string[] titleInjectionText = null, string[] bodyInjectionText = null )
    {
        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

        // The name and acquisition method are set here rather than through a base constructor. The
        // common setup and the state machine start follow before the text fields are stored.
        CommonSetup(false);
        m_fsm.Start();

        m_titleTextKey = titleTextKey;
        m_bodyTextKey = bodyTextKey;
        m_titleInjectionText = titleInjectionText;
        m_bodyInjectionText = bodyInjectionText;
    }

    public override FlowStateType GetFlowStateType()
    {
        return FlowStateType.OK_DIALOG;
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

        bool isValid = base.InstantiateUI();

        if (isValid)
        {
            // Setup runs only when the created UI really is a UIOkDialog. The return value reports
            // the same check.
            m_dialog = m_ui as UIOkDialog;

            if (m_dialog != null)
            {
                m_dialog.Setup(m_titleTextKey, m_bodyTextKey, m_titleInjectionText, m_bodyInjectionText);
            }
        }

        return m_dialog != null;
    }

    public override void StartDismissingState()
    {
        base.StartDismissingState();
        // Only a transaction still in the PENDING state is denied. A transaction already settled
        // is left untouched.
        if (m_invocationTransaction != null && m_invocationTransaction.state == FlowTransaction.State.PENDING)
        {
            m_invocationTransaction.Deny();
        }
    }

    public override FlowActionResult HandleGenericMessage(string in_message)
    {
        // "confirm" returns EXECUTED even without a transaction, so the message always counts as
        // handled. Any other message yields NO_ACTION.
        if (in_message == "confirm")
        {
            if (m_invocationTransaction != null)
            {
                m_invocationTransaction.Approve();
            }
            return FlowActionResult.EXECUTED;
        }

        return FlowActionResult.NO_ACTION;
    }
}
