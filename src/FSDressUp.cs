/*
 * Flow state for dressing the avatar in clothing chosen from the scene's UIDressUp. ApplyClothing
 * adds an outfit that is not yet worn, or removes a worn one when allowed. It then re-syncs the UI
 * selection from the body's data and saves the character's body if anything changed. Adding an
 * outfit plays a success animation, a shine particle burst placed by outfit category, and adds
 * score to a validation subtask. The validation service is only fetched in StartPresentingState,
 * so ApplyClothing relies on presenting having started.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class FSDressUp : FSActivity
{
    private const string k_name = "DressUp";

    /// <summary>
    /// Emitter positions by outfit category. A category missing here places the particles at
    /// Vector3.zero.
    /// </summary>
    private static readonly Dictionary<OutfitCategory, Vector3> k_particleEmitterPositions = new Dictionary<OutfitCategory, Vector3>
    {
        { OutfitCategory.TOP,       new Vector3(0, 4.5f, 0) },
        { OutfitCategory.DRESS_LONG,new Vector3(0, 4f, 0) },
        { OutfitCategory.TROUSERS,  new Vector3(0, 1f, 0) },
        { OutfitCategory.SKIRT,     new Vector3(0, 1.6f, 0) },
        { OutfitCategory.SHORTS,    new Vector3(0, 2.68f, 0) },
        { OutfitCategory.SHOES,     new Vector3(0, -5, 0) },
        { OutfitCategory.BOOTS,     new Vector3(0, -5, 0) },
        { OutfitCategory.SOCKS,     new Vector3(0, -3.5f, 0) },
        { OutfitCategory.NECKLACES, new Vector3(0, 6, 0) },
        { OutfitCategory.EARRINGS,  new Vector3(0, 7.7f, 0) }
    };


    private UIDressUp               m_dressUpUI;
    private CharacterAvatar         m_avatar;
    private CharacterAnimationService m_animService;
    private ParticleSystem          m_changeClothesParticles;
    private ActivityValidationService m_validationService;
    /// <summary>
    /// True until the first StartActiveState, which only selects the worn clothing in the UI and
    /// applies nothing.
    /// </summary>
    private bool                    m_firstActivation = true;

        
    public FSDressUp( CharacterAvatar avatar, CharacterAnimationService animService )
    {
        m_avatar = avatar;
        m_animService = animService;

        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        // One particle system is instantiated per state and reused for every clothing change.
        GameObject particlesPrefab = Resources.Load<GameObject>("Prefabs/Particles/clothing_shine_particles");
        m_changeClothesParticles = Object.Instantiate( particlesPrefab ).GetComponent<ParticleSystem>();

        CommonSetup( false );
        m_fsm.Start();  
    }

	public override void StartPresentingState()
	{
		base.StartPresentingState();
        LordeRix.GlobalDirector.Service< MusicService >( ).PlayMusic( "Music_SalonTheme" );

		LocalDirector director = LordeRix.LocalDirector.GetInstance();
		
		// ApplyClothing scores through this service, so clothing applied before this point would
		// find it unset.
		m_validationService = director.GetService< ActivityValidationService >();
	}

    public override void StartActiveState()
    {
        if( m_firstActivation == true )
        {
            m_firstActivation = false;
            m_dressUpUI.Select( m_avatar.Body.CreateData().Clothing );
        }
        else
        {
            // On later activations, the first selected item of the current category is checked
            // again. If its lock is still set, the tab goes back to its previous item. Otherwise
            // the item is applied without being toggled off.
            UIDressUp.SelectedPairing pair = m_dressUpUI.FilterFirstSelectedItemsByCurrentCategory();
            if( null != pair )
            {
				if( LockBank.GetInstance().IsLocked( pair.m_outfitId ) == true )
				{
					m_dressUpUI.TrySelectPreviousItemForTab();
				}
				else
				{
					ApplyClothing( pair.m_outfitId, false );
				}
            }
        }

        base.StartActiveState();
    }

    public override bool AcquireUIFromScene()
    {
        m_dressUpUI = GameObject.FindObjectOfType<UIDressUp>();

        m_ui = m_dressUpUI;
        m_activityUI = m_dressUpUI;

        if( m_ui != null )
        {
            m_ui.Initialize( this );
        }

        return ( m_ui != null );
    }

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.DRESSUP_MAIN;
	}

	public override FlowStateLayer GetFlowStateLayer()
	{
		return FlowStateLayer.MAIN;
	}

    /// <summary>
    /// Toggles an outfit on the avatar. With removeIfApplied false, a worn outfit is left as it is,
    /// which is how StartActiveState re-applies a selection. Returns EXECUTED_EXCLUSIVE only when
    /// the body actually changed, and NOT_EXECUTED otherwise.
    /// </summary>
    public FlowActionResult ApplyClothing( string clothing, bool removeIfApplied = true )
    {
        bool haveClothesChanged = false;

        CharacterBody.Data bodyData = m_avatar.Body.CreateData();

        if( bodyData.Clothing.Contains( clothing ) == false )
        {
            // add the part to the data
            OutfitData data = m_avatar.Body.AddClothing(clothing, true, true);
            // A null result from AddClothing means nothing was added, so no effects, score or save
            // follow.
            haveClothesChanged = (null != data);

            if( haveClothesChanged == true )
            {
				m_animService.HandleEvent(CharacterAnimationService.EventTrigger.SUCCESS);

				m_changeClothesParticles.transform.position = k_particleEmitterPositions.GetValueOrDefault(data.GetCategory(), Vector3.zero);
				m_changeClothesParticles.Play();
				// Each added item scores 1 on a subtask named after its category, for example
				// "DressUp_TOP", at the avatar's position.
				m_validationService.AddScoreToSubTask(1f, "DressUp_" + data.GetCategory(), m_avatar.Trans.position);
            }
        }
        else
        {
            if( removeIfApplied == true )
            {
                haveClothesChanged = m_avatar.Body.RemoveClothing( clothing );
            }
        }

        // The body data is rebuilt after the change so the UI selection shows what was actually
        // added or removed. The UI is updated even when nothing changed.
        bodyData = m_avatar.Body.CreateData();

        m_dressUpUI.Select( bodyData.Clothing );

        if( haveClothesChanged == true )
        {
            SaveCustomer();
        }

        return haveClothesChanged ? FlowActionResult.EXECUTED_EXCLUSIVE : FlowActionResult.NOT_EXECUTED;
    }

    /// <summary>
    /// Saves only the body part of the character. Returns false when the avatar has no character.
    /// </summary>
    protected override bool SaveCustomer()
    {
        if( null != m_avatar.Char )
        {
            m_avatar.Char.Save( Character.k_saveBodyFlag );
            return true;
        }
        return false;
    }

    public override FlowActionResult HandleBackCommand()
    {
		return BackCommandUtils.BackCommandReturnToLobbyStyle( GetFlowService(), this );
    }
}
