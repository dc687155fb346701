using UnityEngine;

using LordeRix;

/// <summary>
/// Modal state that offers one lock for purchase and reports the outcome through the invocation
/// transaction that opened it.
/// </summary>
public class FSPurchaseDialog : FlowState
{
	private const	string		k_name			= "PurchaseDialog";			// Key to find the state from config tables.
	private const	string		k_UIPrefab		= "Prefabs/UI/UIPurchaseDialog";


	private string						m_lockName;							// The lock to attempt to unlock.
	private IUIGraphicProvider			m_graphicProvider;					// Lock graphic.
	private UIPurchaseDialog			m_dialog;							// The dialog itself.



	public FSPurchaseDialog(string in_lockName, IUIGraphicProvider in_graphicProvider)
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		// The state machine is started before the lock fields are set, so nothing it runs at start
		// may read them.
		m_fsm.Start();

		m_lockName = in_lockName;
		m_graphicProvider = in_graphicProvider;
	}

	public override FlowStateType GetFlowStateType()			{ return FlowStateType.PURCHASE_DIALOG; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }

	public override bool InstantiateUI()
	{
		bool dialogFound = base.InstantiateUI();

		if (dialogFound)
		{
			m_dialog = m_ui as UIPurchaseDialog;

			if (m_dialog != null)
			{
				m_dialog.SetItem(m_lockName, m_graphicProvider);
			}
		}

		// Returns false when the instantiated UI is not a UIPurchaseDialog, even if base
		// instantiation succeeded.
		return (m_dialog != null);
	}


	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	// Cancel the transaction when we're told to.
	public override void StartDismissingState()
	{
		base.StartDismissingState();

		// Slow purchase or no purchase was made and we're closing. Deny.
		if (m_invocationTransaction != null && m_invocationTransaction.state == FlowTransaction.State.PENDING)
		{
			m_invocationTransaction.Deny();
		}
	}


	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if (in_message == "confirm")
		{
			// See if we can purchase the lock...
			CurrencyService.PurchaseResult purchaseResult = LordeRix.LocalDirector.GetInstance().GetService<CurrencyService>().TryPurchaseLock(m_lockName);

			switch(purchaseResult)
			{
				// An already unlocked lock counts as success, so the caller proceeds the same as
				// after a fresh purchase.
				case (CurrencyService.PurchaseResult.ALREADY_UNLOCKED):
				case (CurrencyService.PurchaseResult.SUCCESS):
				{
					if (m_invocationTransaction != null)
					{
						m_invocationTransaction.Approve();
					}

					break;
				}

				// Purchase was not possible, keep the dialog open.
				default:
				{
					// Any other result leaves the transaction pending; it is denied later when the
					// dialog is dismissed.
					return FlowActionResult.NOT_EXECUTED;
				}
			}			 

			return FlowActionResult.EXECUTED;
		}

		return FlowActionResult.NO_ACTION;
	}

}
