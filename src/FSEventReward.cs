/*
 * Modal event reward screen that unlocks the next reward from EventRewardMetadata and displays it.
 * On presenting it fetches the reward; if there is one, it logs analytics, marks the item as a new
 * unlock and unlocks it. If there is none, presenting completes at once and becoming active pops
 * the state, so nothing is shown.
 */
using System;

public class FSEventReward : FSGeneric
{
	const string k_name 				= "Event Reward";
	const string k_UIPrefab				= "Prefabs/Event/UIEventReward";
	
	UIEventReward m_uiBase;

	EventRewardMetadata.EventRewardInfo m_itemInfo;
	
	public FSEventReward():base(FlowStateType.EVENT_REWARD, FlowStateLayer.MODAL, k_name)
	{
		m_uiAcquisitionMethod = FlowState.UIAcquisitionMethod.INSTANTIATE;
	}
	
	public override bool AllowOtherStatesToPresentDuringDismissal(){ return true; }
	public override bool RequireCurtainClosedForPresent(){ return false; }
	
	public override bool InstantiateUI ()
	{
		bool ret = base.InstantiateUI ();
		if( ret )
		{
			m_uiBase = m_ui as UIEventReward;
			// The UI is built with whatever m_itemInfo holds when InstantiateUI runs.
			m_uiBase.Init(m_itemInfo);
		}

		return m_uiBase != null;
	}
	
	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	public override void StartPresentingState ()
	{
		//Get good info
		m_itemInfo = EventRewardMetadata.GetInstance ().GetNextEventReward ();
		if(m_itemInfo != null)
		{
			LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent("Unlock_Item");
			LockBank.GetInstance().SetNewUnlock(m_itemInfo.Name, true, true);
			LockBank.GetInstance().Unlock(m_itemInfo.Name, true);

			// The base presenting step runs only when a reward exists, so an empty reward never
			// reaches it.
			base.StartPresentingState();
		}
	}

	public override void UpdatePresentingState ()
	{
		if(m_itemInfo != null)
		{
			base.UpdatePresentingState();	
		}
		else
		{
			//Pop state because there's nothing to show.
			m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
		}
	}

	public override void StartActiveState ()
	{
		if(m_itemInfo != null)
		{
			base.StartActiveState();	
		}
		else
		{
			//Pop state because there's nothing to show.
			LordeRix.LocalDirector.GetInstance().GetService<FlowService>().PopState();
		}
	}
}
