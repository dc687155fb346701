/*
 * Dress-up activity. It gives the base ActivityDirector its reward key and activity type and
 * registers the services it needs. Its ActivityStart builds the customer avatar at a fixed
 * location and scale, wraps it in FSDressUp, sets that as the activity flow state and pushes it.
 */
using UnityEngine;
using LordeRix;

public class DressUpDirector : ActivityDirector
{
    private FSDressUp m_dressUpState;

    protected override string GetDirectorName() { return "DressUpDirector"; }

    protected override string GetValidationRewardKey()
    {
        return "ValidateActivity_DressUp";
    }

    public override Game.ActivityType GetActivityType()
    {
        return Game.ActivityType.DRESSUP;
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

    protected override void ActivityStart()
    {
        CharacterAvatarService avatarService = GetService<CharacterAvatarService>();
        // Builds the avatar with all attachments allowed, normal clothing and fixed hair. It is
        // placed and scaled by the two constants at the end of the class.
        CharacterAvatar avatar = avatarService.CreateAvatar(m_customer.GetCharacter(),
                                    CharacterAttachments.AttachmentPolicy.ALLOW_ALL,
                                    CharacterBody.ClothingMode.NORMAL, 
                                    CharacterAvatar.HairMode.FIXED, 
                                    2, 
                                    k_dressUpCharacterLocation, 
                                    k_dressUpCharacterScale);
        // Eye tracking is stopped and the sorting order is set to 0 before the avatar is handed to
        // the flow state.
        avatar.AnimController.StopEyeTracking();
        avatar.SetSortingOrder(0);

        CharacterAnimationService animationAndFace = GetService<CharacterAnimationService>();
        m_dressUpState = new FSDressUp(avatar, animationAndFace);
        // Setting m_activityFlowState gives the base CheckValidation a state to report progress
        // to.
        m_activityFlowState = m_dressUpState;

        m_flowService.PushState(m_dressUpState);
    }

    /// <summary>
    /// These static readonly values are set when the type initializes, so ActivityStart can use
    /// them even though they are declared below it.
    /// </summary>
    private static readonly Vector3 k_dressUpCharacterLocation = new Vector3(0.0f, 11.0f, 0.0f);
    private static readonly Vector3 k_dressUpCharacterScale = new Vector3(0.42f, 0.42f, 0.42f);
}
