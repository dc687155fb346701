/*
 * Make-up activity. It supplies the base ActivityDirector with its reward key and activity type
 * and registers its services. Its ActivityStart places a robed, hairless, accessory-free customer
 * avatar at a fixed location and double scale. It wraps the avatar in FSMakeUp, sets that as the
 * activity flow state and pushes it.
 */
using UnityEngine;
using LordeRix;

public class MakeUpDirector : ActivityDirector
{
    private FSMakeUp m_makeUpState;
    private static readonly Vector3 k_makeUpCharacterLocation = new Vector3(0.17f, -3.25f, 0.0f);
	private static readonly Vector3 k_makeUpCharacterScale    = new Vector3(2.0f, 2.0f, 2.0f);

    protected override string GetDirectorName() { return "MakeUpDirector"; }

    protected override string GetValidationRewardKey()
    {
        return "ValidateActivity_MakeUp";
    }

    public override Game.ActivityType GetActivityType()
    {
        return Game.ActivityType.MAKEUP;
    }

    protected override void OnRegisteringLocalServices()
    {
	    m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<HairService>();
        m_serviceProvider.RegisterService<CharacterAnimationService>();
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<SalonParticleService>();
        m_serviceProvider.RegisterService<ActivityValidationService>();
        m_serviceProvider.RegisterService<TutorialService>();
        m_serviceProvider.RegisterService<CurrencyService>();
    }

    /// <summary>
    /// Sealed, so subclasses cannot change how the make-up stage is built. It runs after the base
    /// has loaded m_customer and m_flowService.
    /// </summary>
    protected sealed override void ActivityStart()
    {
        // Add Avatar on stage.
        CharacterAvatar avatar = GetService<CharacterAvatarService>().CreateAvatar(m_customer.GetCharacter(),
            CharacterAttachments.AttachmentPolicy.DISALLOW_ACCESSORIES, 
            CharacterBody.ClothingMode.ROBED,  
            CharacterAvatar.HairMode.NONE, 
            4, 
            k_makeUpCharacterLocation, 
            k_makeUpCharacterScale);

        // start avatar sorting order on stage.
        avatar.SetSortingOrder(0);

        // Start gameplay sub-stages.
        m_makeUpState = new FSMakeUp(avatar, GetService<CharacterAnimationService>());
        // Setting m_activityFlowState gives the base CheckValidation a target for validation
        // progress.
        m_activityFlowState = m_makeUpState;

        m_flowService.PushState(m_makeUpState);
    }
}
