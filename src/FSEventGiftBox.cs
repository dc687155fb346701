/// <summary>
/// Modal gift-box screen in the event flow, built from a prefab, that opens the event reward on the
/// first tap. Presenting clears the event photo service's textures. Becoming active sends a
/// tutorial message. During the active state any primary mouse or touch press plays a flash and a
/// sound and replaces this state with EVENT_REWARD. Back input does nothing.
/// </summary>
public class FSEventGiftBox:FSGeneric
{
	const string k_name					= "EventGiftBox";
	const string k_UIPrefab				= "Prefabs/Event/UIEventGiftBox";

	public FSEventGiftBox():base(FlowStateType.EVENT_GIFTBOX, FlowStateLayer.MODAL, k_name)
	{
		m_uiAcquisitionMethod = FlowState.UIAcquisitionMethod.INSTANTIATE;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override bool	AllowOtherStatesToPresentDuringDismissal()	{ return true; }
	public override bool	RequireCurtainClosedForPresent()			{ return false; }
	
	//------------------------------
	// Overriden Unprotected Methods
	public override string GetUIPrefabPath() { return k_UIPrefab; }

	public override void StartPresentingState()
	{
		base.StartPresentingState();
		LordeRix.LocalDirector.GetInstance().GetService<EventPhotoService>().CleanTextures();
	}
	
	public override void StartActiveState()
	{
		base.StartActiveState();
		TutorialBank.GetInstance().ProcessMessage("EventGiftBoxPresented");
	}
	
	public override void UpdateActiveState()
	{
		// There is no hit test, so a press anywhere on screen opens the box.
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			FlashEffect.CreateFlash();
			TutorialBank.GetInstance().ProcessMessage("EventGiftBoxOpened");
			LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("UI_Validation", 0);
			// Pop-and-push swaps the gift box for the reward, so closing the reward does not
			// return here.
			FAPopAndPushStateStatic.Execute(this, FlowStateType.EVENT_REWARD);
		}
	}	
	
	public override FlowActionResult HandleBackCommand()
	{		
		return FlowActionResult.NO_ACTION;
	}
}
