/*
 * Global-layer lobby state with its own in-scene UI. It routes store and ad messages to modal
 * states and asks the ad service for a more-apps ad. FSLobbyCustomer calls it to toggle the store
 * button.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using LordeRix;

public class FSLobbyPersistent : FSGMAD
{
	private const string k_name = "PersistentUI";

	private UILobbyPersistent m_lobbyPersistentUI;

	public FSLobbyPersistent():base(FlowStateType.LOBBY_START,
	                                FlowStateLayer.GLOBAL,
	                                k_name) 
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

		m_MAD.Add("store", new FAPushModalCommand(FlowStateType.STORE));
		m_MAD.Add("ad_interstitial", new FAPushModalCommand(FlowStateType.AD_INSCENE));
		m_MAD.Add("ad_rewardVideo", new FAPushModalCommand(FlowStateType.AD_REWARDVIDEO));
	}
	
	public override bool AcquireUIFromScene()
	{
		m_lobbyPersistentUI = GameObject.FindObjectOfType<UILobbyPersistent>();
		m_lobbyPersistentUI.Initialize(this);
		m_ui = m_lobbyPersistentUI;
		return m_lobbyPersistentUI != null;
	}
	
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		// Dictionary entries take precedence; "moreapps" is checked only if it is not mapped, and
		// unknown messages give NO_ACTION.
		if (m_MAD.ContainsKey(in_message))
		{
			return m_MAD[in_message].Execute(this);
		}
		else if (in_message == "moreapps")
		{
			if (GlobalDirector.Service<AdService>().ShowImmediateAd(AdService.AdSource.MOREAPPS))
			{
				return FlowActionResult.EXECUTED;
			}
			else
			{
				return FlowActionResult.NOT_EXECUTED;
			}
		}
		
		return FlowActionResult.NO_ACTION;
	}

	public void UpdateStoreButtonVisibility()
	{
		// Does nothing until the UI has been acquired.
		if (m_lobbyPersistentUI == null)
		{
			return;
		}
		
		Dictionary<string, int> lockedlockProducts = IAPUtils.FindPacksWithLockedLocks(false);
		
		// The store button is enabled only while FindPacksWithLockedLocks returns at least one
		// entry; an empty dictionary disables it.
		m_lobbyPersistentUI.SetStoreButtonEnabled(lockedlockProducts.Count > 0);
	}
	
	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}
	
	public override bool RequireCurtainClosedForPresent()
	{
		return false;
	}

	public override CurtainBehaviour GetCurtainBehaviourForPresent()
	{
		return CurtainBehaviour.CHANGE_DURING;
	}
	
	public override FlowActionResult HandleBackCommand ()
	{
		return FlowActionResult.NO_ACTION;
	}
}
