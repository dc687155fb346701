/*
 * Modal event version of the image-post creation screen, animated out from an existing photo on
 * screen. The constructor passes the photo's screen position and Z rotation as the starting values
 * of the position and rotation animations on the UI's aspect-ratio container. While the UI is
 * presenting, the original photo is hidden. During dismissal it is shown again once the position
 * animation has stopped, so the photo reappears only after the animated copy has settled.
 */
using UnityEngine;

public class FSEventCreateImagePost : FSSpookygramCreateImagePost
{
	const string k_name					= "EventCreateImagePost";
	const string k_UIPrefab				= "Prefabs/Event/UIEventCreateImagePost";

	UISpookygramCreateImagePost m_createUI;
	Transform m_aspectRatioContainer;
	ImageType m_imageType;
	Transform m_originalPhoto;
	
	public FSEventCreateImagePost(ImageType in_imageType, Vector2 pos, Transform original):base(in_imageType)
	{
 		
		SetStartingPosition (pos);
		// Only the Z Euler angle is used, so the animation starts with the photo's in-plane tilt.
		SetStartingRotation (original.rotation.eulerAngles.z);
		m_originalPhoto = original;
		
		m_name = k_name;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override bool AllowOtherStatesToPresentDuringDismissal()	{ return false; }
	public override FlowStateType GetFlowStateType() 			{ return FlowStateType.SPOOKYGRAM_CREATE_IMAGE; }
	public override FlowStateLayer GetFlowStateLayer() 			{ return FlowStateLayer.MODAL; }
	
	public override bool InstantiateUI()
	{
		// The result is true only when the base created a UI that is a
		// UISpookygramCreateImagePost; any other UI type leaves m_createUI null and fails.
		bool ret = base.InstantiateUI();
		if( ret )
		{
			m_createUI = m_ui as UISpookygramCreateImagePost;
		}
		
		return m_createUI != null;
	}
	
	//------------------------------
	// Overriden Unprotected Methods
	public override string GetUIPrefabPath() { return k_UIPrefab; }
		
	public override void UpdatePresentingState()
	{
		if (m_createUI.GetFSMState() == FlowStateFSM.State.PRESENTING)
		{
			// The source photo is hidden while the copy animates, so only one copy is visible.
			m_originalPhoto.gameObject.SetActive(false);
		}
		
		base.UpdatePresentingState();
	}
		
	public override void StartPresentedState()
	{
	}

	public override void UpdateDismissingState()
	{
		base.UpdateDismissingState();
		
		if( m_createUI.GetAspectRatioContainer().GetComponent<UIAnimationPosition>().IsTweening() == false )
		{
			// The Unity object check skips reactivation if the original photo has been destroyed.
			if (m_originalPhoto)
			{
				m_originalPhoto.gameObject.SetActive(true);
			}
		}
	}

	//------------------------------
	// Public Methods
	public void SetStartingRotation(float z)
	{
		// Euler angles come in the range 0 to 360, so anything above 180 becomes negative; for
		// example 350 becomes -10, giving the animation a start value near zero.
		if (z > 180)
		{
			z -= 360;
		}
		m_createUI.GetAspectRatioContainer().GetComponent<UIAnimationRotation>().SetStartingValue(z);

	}
	
	public void SetStartingScale(float s)
	{
		m_createUI.GetAspectRatioContainer().GetComponent<UIAnimationScale>().SetStartingValue(s);
	}
	
	public void SetStartingPosition(Vector2 screenPoint)
	{
		Vector2 pos = new Vector2();
		// The screen point is converted into the local space of the UI's RectTransform through the
		// main camera, which is the space the position animation uses.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(m_createUI.GetComponent<RectTransform>(),screenPoint, Camera.main, out pos);
		m_createUI.GetAspectRatioContainer().GetComponent<UIAnimationPosition>().SetStartingValue(pos);
	}
}
