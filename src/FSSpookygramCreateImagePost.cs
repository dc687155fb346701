/*
 * Hosts the modal editor for an image post of either a selfie or a character, and forwards the
 * image, stickers and final confirmation to the UISpookygramCreateImagePost it instantiates.
 * m_createUI is assigned in InstantiateUI, and both constructors call AcquireUI before m_fsm.Start
 * and before any texture is passed on. Becoming active records a stat event that matches the image
 * type.
 */
using UnityEngine;

using LordeRix;
using AppboyTagWrapper;

public class FSSpookygramCreateImagePost : FlowState, IFSSpookygramCreatePost
{
    public enum ImageType
    {
        Selfie,
        Character
    }


	private const	string		k_name			= "SpookygramCreateImagePost";
	private const	string		k_UIPrefab		= "Prefabs/Spookygram/UISpookygramCreateImagePost";


	private UISpookygramCreateImagePost	m_createUI;

    private ImageType m_imageType;


    public FSSpookygramCreateImagePost(ImageType in_imageType, Texture in_texture)
    {
		m_name = k_name;
        // Set before CreateImagePost can run, because SetImage receives m_imageType along with the
        // texture.
        m_imageType = in_imageType;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		AcquireUI();

		m_fsm.Start();

        CreateImagePost(in_texture);
    }


    /// <summary>
    /// Leaves the image unset; a caller supplies it later through CreateImagePost.
    /// </summary>
    public FSSpookygramCreateImagePost(ImageType in_imageType)
    {
		m_name = k_name;
        m_imageType = in_imageType;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		AcquireUI();

		m_fsm.Start();
    }


    public void CreateImagePost(Texture in_texture)
    {
        m_createUI.SetImage(in_texture, m_imageType);
    }
    
	public void AddSticker(SpookygramSticker.Data in_sticker)
	{
		m_createUI.AddSticker(in_sticker);
	}

	public void ConfirmPost()
	{
		m_createUI.ConfirmPost();
	}


	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}

	public override FlowStateType GetFlowStateType()			{ return FlowStateType.SPOOKYGRAM_CREATE_IMAGE; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }


	public override bool InstantiateUI()
	{
		bool createFound = base.InstantiateUI();

		if (createFound)
		{
			m_createUI = m_ui as UISpookygramCreateImagePost;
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

		// Selfie counts toward "selfies" and Character toward "characterSelfies".
		if (m_imageType == ImageType.Selfie)
		{
			LordeRix.GlobalDirector.Service<StatService>().HandleEvent("selfies");
		}
		else if (m_imageType == ImageType.Character)
		{
			LordeRix.GlobalDirector.Service<StatService>().HandleEvent("characterSelfies");
		}
	}

}
