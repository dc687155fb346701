/*
 * Hosts the modal editor for a video post. The constructor acquires the
 * UISpookygramCreateVideoPost and passes it the thumbnail and video file path, and ConfirmPost
 * forwards to that UI.
 */
using UnityEngine;

using LordeRix;

public class FSSpookygramCreateVideoPost : FlowState, IFSSpookygramCreatePost
{
	private const	string		k_name			= "SpookygramCreateVideoPost";
	private const	string		k_UIPrefab		= "Prefabs/Spookygram/UISpookygramCreateVideoPost";


	private UISpookygramCreateVideoPost	m_createUI;


	public FSSpookygramCreateVideoPost(Texture thumbnail, string videoFilePath)
    {
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		AcquireUI();

		m_fsm.Start();
	
		// Needs m_createUI, which InstantiateUI assigns, so this call comes after AcquireUI.
		m_createUI.Setup(thumbnail, videoFilePath);

    }


	public void ConfirmPost()
	{
		m_createUI.ConfirmPost();
	}

    public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}

	public override FlowStateType GetFlowStateType()			{ return FlowStateType.SPOOKYGRAM_CREATE_VIDEO; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }


	public override bool InstantiateUI()
	{
		bool createFound = base.InstantiateUI();

		if (createFound)
		{
			m_createUI = m_ui as UISpookygramCreateVideoPost;
		}

		return (m_createUI != null);
	}


	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}
	
	public override void StartActiveState()
	{
		base.StartActiveState();

		// Video posts are counted under the same "selfies" stat event as selfie image posts.
		LordeRix.GlobalDirector.Service<StatService>().HandleEvent("selfies");
	}
}
