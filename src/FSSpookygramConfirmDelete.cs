/*
 * Shows a modal delete confirmation for one Spookygram post. InstantiateUI finds the
 * FASpookygramDeletePost action inside the instantiated prefab and gives it the post passed to the
 * constructor.
 */
using UnityEngine;

using LordeRix;

using Tabtale.TTPlugins;

public class FSSpookygramConfirmDelete : FlowState
{
	private const	string		k_name			= "SpookygramConfirmDelete";
	private const	string		k_UIPrefab		= "Prefabs/Spookygram/UISpookygramConfirmDelete";


	private UISpookygramPost			m_post;							// The post to set up.


	public FSSpookygramConfirmDelete(UISpookygramPost in_post)
	{
		m_post = in_post;

		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		m_fsm.Start();
	}


	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return true;
	}

	public override FlowStateType GetFlowStateType()			{ return FlowStateType.SPOOKYGRAM_DELETE; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }

	public override bool InstantiateUI()
	{
		bool postFound = base.InstantiateUI();
		
		if (postFound)
		{
            // The true argument includes inactive children, so the action is found even if its
            // object starts hidden.
            FASpookygramDeletePost confirmDeleteCmd = m_ui.GetGameObject().GetComponentInChildren<FASpookygramDeletePost>(true);
			
			if (confirmDeleteCmd != null)
			{                
                confirmDeleteCmd.Post = m_post;
			}
			else
			{
                // Reports UI setup as failed when the prefab has no delete action to receive the
                // post.
                postFound = false;
			}
		}

        return postFound;
	}

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}
}
