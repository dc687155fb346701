/*
 * Runs the modal in-app purchase store. A message that names a product id starts a purchase
 * through IAPService, and "restorePurchases" starts a restore. Each update, UpdateActiveState
 * polls the outstanding transaction and the service state. It hides or shows the loading overlay,
 * lists the items and pushes an FSOkDialog with the outcome. The store name, main product id and
 * triggering item name are kept only to order the items and fill analytics events. Back is ignored
 * while a purchase or restore is underway.
 */
using UnityEngine;

using LordeRix;

using Tabtale.TTPlugins;
using Application = UnityEngine.Application;

public class FSStore : FlowState
{
	private const string k_name = "Store";

	private UIStore m_storeUI;
	private IAPService m_iapService;
	/// <summary>
	/// The outstanding purchase or restore. It is non-null from the call that starts it until
	/// UpdateActiveState sees it leave PENDING and clears it, so each result is reported once.
	/// </summary>
	private IAPService.Transaction m_currentTransaction;
	/// <summary>
	/// The last service state acted on; UpdateActiveState reacts only when the service reports a
	/// different one.
	/// </summary>
	private IAPService.State m_lastKnownIAPState;
	
	// These values are used in our IAP Analytics event.
	private string m_mainProductId;
	private string m_triggeringItemName;
	private string m_storeName;
	
	// MainProductID is optional and used for "on sale" characters in character store.
	// MainProductID is used to determine where in line the "main product" item will be presented in the view.
	// triggeringItemName is used for tracking an item 
	//		(e.g. in costume store a costume item could have been purchased in which case we supply the costume item name explicitly. this is reported as CHAR_Tabbit_Costume
	//		whereas in the regular store we scope to the active scene. e.g. CastleCrumble)
	public FSStore(string storeName, string mainProductId, string triggeringItemName=null)
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;
		m_mainProductId = mainProductId;
		m_triggeringItemName = triggeringItemName;
		m_storeName = storeName;

		m_name = k_name;
		CommonSetup();
		m_iapService = GlobalDirector.Service<IAPService>();

		m_fsm.Start();
	}

	
	public override bool InstantiateUI()
	{
		bool found = base.InstantiateUI();
		if(found)
			m_storeUI = m_ui as UIStore;
		return found;
	}
	
	public override string GetUIPrefabPath()
	{
		return "Prefabs/UI/UIStoreLarge";
	}
	
	
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		// Handle the special case with restore purchases
		if (in_message == "restorePurchases")
		{
			// Without a connection, no restore is started and a failure dialog is pushed instead;
			// either way the message counts as handled.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
                m_currentTransaction = m_iapService.RestoreiOSPurchases();
			}
			else
			{
                GetFlowService().PushState(new FSOkDialog("TITLE_FAILED", "TEXT_STORE_INIT_FAILED"));  
			}
            
			return FlowActionResult.EXECUTED;
		}
		
		// Handle the IAP purchase flow
		IAPService.IAPProduct purchaseProduct = System.Array.Find(m_iapService.GetAvailableItems(), 
		  delegate(IAPService.IAPProduct i)
		  {
			// Matches ProductId exactly. Array.Find returns null when nothing matches, so unknown
			// messages fall through to NO_ACTION.
			return i.ProductId == in_message;
		  });
		
		if(purchaseProduct != null)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				// The click event uses the store name as the parameter key and the store product
				// id as its value.
				LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent("Store_click", m_storeName, purchaseProduct.StoreProductId);
                m_currentTransaction = m_iapService.Purchase(purchaseProduct);
			}
			else
			{
                GetFlowService().PushState(new FSOkDialog("TITLE_FAILED", "TEXT_STORE_INIT_FAILED"));            
			}
                
			return FlowActionResult.EXECUTED;
		}
		
		// No valid command found
		return FlowActionResult.NO_ACTION;
	}
	
	
	public override void StartPresentingState()
	{
		LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent("Store_impression", "Store_Name", m_storeName);
		
		base.StartPresentingState();

        // find which product is the main
        IAPService.IAPProduct[] sortedAvailableItems = IAPUtils.PriorityFilterSort(m_iapService.GetAvailableItems(), m_mainProductId);
        // Matches by prefix, so a main id of "pack1" would also match "pack1_sale". With no match
        // or no main id, FindIndex gives -1. This is the same sort that ShowItems receives, so the
        // index points into the list that is displayed.
        int mainProductIndex = System.Array.FindIndex(sortedAvailableItems, delegate (IAPService.IAPProduct p) { return m_mainProductId != null && p.ProductId.StartsWith(m_mainProductId); });

        m_storeUI.SetupIntro(mainProductIndex);
		// Restore is offered only on the iPhone player or in the editor.
		m_storeUI.EnableRestore(Application.platform == RuntimePlatform.IPhonePlayer || Application.isEditor == true);
		// Resetting to NONE makes the next update apply whatever state the service is already in,
		// unless that state is NONE itself.
		m_lastKnownIAPState = IAPService.State.NONE;
	}
	
	
	public override void UpdateActiveState ()
	{
		base.UpdateActiveState();

		// Check if the recent transaction failed or succeeded.
		// Show a dialogue to inform the user.
		if (m_currentTransaction != null && m_currentTransaction.CurrentState != IAPService.Transaction.State.PENDING )
		{
			// Hides the overlay with no delay before the outcome dialog is pushed.
			m_storeUI.HideLoading(0.0f);
			ShowPurchaseFinishedDialogue(m_currentTransaction);
			m_currentTransaction = null;
		}

		// Everything below runs only on a state change, so each overlay or dialog appears once per
		// transition rather than on every update.
		if (m_lastKnownIAPState == m_iapService.GetState()) 
			return;
		
		m_lastKnownIAPState = m_iapService.GetState();
		
		switch (m_lastKnownIAPState) 
		{
		case IAPService.State.INITIALISING:
			m_storeUI.ShowLoading("TEXT_FETCHING_STORE_ITEMS", true, 0.6f);
			break;
		case IAPService.State.INITIALISE_FAILED_DISABLED: // No service 
			GetFlowService().PushState(new FSOkDialog("TITLE_FAILED", "TEXT_STORE_DISABLED"));  
			break;
		case IAPService.State.INITIALISE_FAILED: // requesting items timed out on service
			GetFlowService().PushState(new FSOkDialog("TITLE_FAILED", "TEXT_STORE_INIT_FAILED"));  
			break;
		case IAPService.State.READY_TO_PURCHASE:
			m_storeUI.HideLoading(0.6f);
			m_storeUI.ShowItems(IAPUtils.PriorityFilterSort(m_iapService.GetAvailableItems(), m_mainProductId));
			break;
		case IAPService.State.RESTORING:
			m_storeUI.ShowLoading("TEXT_RESTORING_STORE_ITEMS", false, 0.6f);
			break;
		case IAPService.State.PURCHASING:
			// The item-name text key is looked up in IAPUtils.k_packToTextNameKey by the product
			// id of the transaction started in HandleGenericMessage.
			string localisedItem = LordeRix.GlobalDirector.Service<LordeRix.LocalisationService>().GetLocalisedText(IAPUtils.k_packToTextNameKey[m_currentTransaction.PurchaseProduct.ProductId]);
            m_storeUI.ShowLoading("TEXT_PURCHASING_ITEM", false, 0.6f, localisedItem);
			break;
		}
		
	}

	private void ShowPurchaseFinishedDialogue(IAPService.Transaction transaction)
	{
		FSOkDialog state = null;
		// A transaction with no PurchaseProduct is treated as a restore and handled in the else
		// branch.
		if (transaction.PurchaseProduct != null)
		{
			if (transaction.CurrentState == IAPService.Transaction.State.COMPLETED)
			{
				// Play a successful purchase sound.
				LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("UI_PurchaseSuccess");

				TabTale.Plugins.PSDK.IPsdkAnalytics analytics = TabTale.Plugins.PSDK.PSDKMgr.Instance.GetAnalyticsService();
				IAPService.IAPProduct p = transaction.PurchaseProduct;

				analytics.ReportPurchase(p.LocalisedPrice.ToString(), p.IsoCurrencySymbol, p.StoreProductId);
				// The first value is m_triggeringItemName when one was given, otherwise the active
				// scene name. The package is the store name and store product id joined by "_";
				// for example, store "Main" with product "pack1" gives "Main_pack1".
				LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent("Purchase_success",
					"scene_name_or_locked_item_leading_to_store", 
										(m_triggeringItemName == null)? UnityEngine.SceneManagement.SceneManager.GetActiveScene().name: m_triggeringItemName, 
					"store_and_iap_package","" + m_storeName + "_" + p.StoreProductId);
				state = new FSOkDialog("TITLE_SUCCESS", "TEXT_PURCHASING_ITEM_COMPLETE");
			}
			else if (transaction.CurrentState == IAPService.Transaction.State.FAILED)
			{
				switch (transaction.FailReason) 
				{
				case TabTale.BillerErrors.PAYMENT_DECLINED:
					state = new FSOkDialog("TITLE_FAILED", "TEXT_PURCHASING_ITEM_NO_PAY");
					break;
				case TabTale.BillerErrors.PURCHASING_UNAVAILABLE:
					state = new FSOkDialog("TITLE_FAILED", "TEXT_STORE_DISABLED");
					break;
				default: // Every other error scenario falls into here.
					state = new FSOkDialog("TITLE_FAILED", "TEXT_PURCHASING_ITEM_FAILED");
					break;
				}
			}
			else if (transaction.CurrentState == IAPService.Transaction.State.CANCELLED)
			{
                state = new FSOkDialog("TITLE_FAILED", "TEXT_PURCHASING_ITEM_CANCELLED");
			}
		}
		else
		{
		    // This is a restore transaction
		    if (transaction.CurrentState == IAPService.Transaction.State.COMPLETED)
		    {
			    state = new FSOkDialog("TITLE_SUCCESS", "TEXT_RESTORING_ITEMS_COMPLETE");
		    }
		    else if (transaction.CurrentState == IAPService.Transaction.State.FAILED)
		    {
			    state = new FSOkDialog("TITLE_FAILED", "TEXT_RESTORING_ITEMS_FAILED");
		    }
		    else if (transaction.CurrentState == IAPService.Transaction.State.CANCELLED)
		    {
                // A cancelled restore reuses the purchase-cancelled text.
                state = new FSOkDialog("TITLE_FAILED", "TEXT_PURCHASING_ITEM_CANCELLED");
		    }
		}
		
		// Any state other than COMPLETED, FAILED or CANCELLED leaves state null, so no dialog is
		// pushed.
		if (state != null)
			GetFlowService().PushState(state);
	}

	public override FlowActionResult HandleBackCommand()
	{
		bool isModal = (m_iapService.GetState() == IAPService.State.PURCHASING ||
			m_iapService.GetState() == IAPService.State.RESTORING);

		// While purchasing or restoring, this returns NO_ACTION instead of deferring to
		// base.HandleBackCommand.
		return isModal ? FlowActionResult.NO_ACTION : base.HandleBackCommand();
	}
	
	
	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}


	public override bool RequireCurtainClosedForPresent()
	{   
		return false;
	}


	public override FlowStateType GetFlowStateType()			{ return FlowStateType.STORE; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }
}
