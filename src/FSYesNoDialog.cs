/*
 * Shows a modal yes/no dialog whose title and body are text keys with optional injection strings.
 * It settles the transaction that invoked it: "confirm" approves it, and dismissing while it is
 * still PENDING denies it. HandleGenericMessage does not pop the state on confirm; it only reports
 * the message as executed.
 */
using UnityEngine;

using LordeRix;

public class FSYesNoDialog : FlowState
{
	private const		string				k_name			= "YesNoDialog";					// Key to find the state from config tables.
	private const		string				k_UIPrefab		= "Prefabs/UI/UIYesNoDialog";


	private UIYesNoDialog m_dialog;						// The dialog itself.

	private string m_titleTextKey;
	private string m_bodyTextKey;

	/// <summary>
	/// Either array may be null; both are passed unchanged to UIYesNoDialog.Setup.
	/// </summary>
	private string[] m_titleInjectionText;
	private string[] m_bodyInjectionText;


	public FSYesNoDialog(string titleTextKey, string bodyTextKey, string[] titleInjectionText=null, string[] bodyInjectionText=null)
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();

		m_fsm.Start();

		// InstantiateUI reads these keys, so they must be set before the UI is instantiated.
		m_titleTextKey = titleTextKey;
		m_bodyTextKey = bodyTextKey;

		m_titleInjectionText = titleInjectionText;
		m_bodyInjectionText = bodyInjectionText;
	}


	public override FlowStateType GetFlowStateType()			{ return FlowStateType.YES_NO_DIALOG; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	public override bool InstantiateUI()
	{
		bool dialogFound = base.InstantiateUI();

		if (dialogFound)
		{
			m_dialog = m_ui as UIYesNoDialog;

			if (m_dialog != null)
			{
                m_dialog.Setup(m_titleTextKey, m_bodyTextKey, m_titleInjectionText, m_bodyInjectionText);
			}
		}

		return (m_dialog != null);
	}

	// Cancel the transaction when we're told to.
	public override void StartDismissingState()
	{
		base.StartDismissingState();

		// Nothing was confirmed and we're closing. Deny.
		if (m_invocationTransaction != null && m_invocationTransaction.state == FlowTransaction.State.PENDING)
		{
			m_invocationTransaction.Deny();
		}
	}

	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if (in_message == "confirm")
		{
			// Returns EXECUTED even when there is no invoking transaction.
			if (m_invocationTransaction != null)
			{
				m_invocationTransaction.Approve();
			}

			return FlowActionResult.EXECUTED;
		}

		return FlowActionResult.NO_ACTION;
	}
}
