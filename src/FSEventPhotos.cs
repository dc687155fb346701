/*
 * Modal event photo screen whose UI is found in the current scene. Its only handled message,
 * "finish", returns to MainMenu through the ad-aware scene change, and back uses the shared
 * return-to-lobby handling.
 */
using System;

public class FSEventPhotos:FSGeneric
{
	const string k_name = "Event Photos";
	UIEventPhotos m_uiBase;
	
	public FSEventPhotos():base(FlowStateType.EVENT_PHOTO, FlowStateLayer.MODAL, k_name)
	{
		m_uiAcquisitionMethod = FlowState.UIAcquisitionMethod.IN_SCENE;
	}
	
	public override bool AcquireUIFromScene ()
	{
		//Get the UI view and find it in the scene
		m_uiBase = UnityEngine.Object.FindObjectOfType<UIEventPhotos>();
		m_uiBase.Initialize(this);
		
		m_ui = m_uiBase;
		// Success depends on a UIEventPhotos existing in the loaded scene.
		return m_uiBase != null;
	}

	//------------------------------
	// Overriden Unprotected Methods
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		switch( in_message )
		{
		case "finish": return FAChangeSceneWithAdStatic.Execute(this, "MainMenu" );
		}
		
		// Any message other than "finish" reports NOT_EXECUTED.
		return FlowActionResult.NOT_EXECUTED;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override bool	AllowOtherStatesToPresentDuringDismissal()	{ return false; }
	public override bool	RequireCurtainClosedForPresent()			{ return false; }
	
	public override FlowActionResult HandleBackCommand()
	{
		return BackCommandUtils.BackCommandReturnToLobbyStyle(GetFlowService(), this);
	}
}
