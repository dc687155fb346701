/*
 * Hair salon activity. ActivityStart creates the customer avatar with normal hair and moves it to
 * a fixed start position. It builds FSHairSalon and registers it as the HAIR_SALON static state,
 * the activity flow state and a global flow state. It then pushes a decoy state. Validation goes
 * through the base with "ValidateActivity_Salon", not through the public k_validationKey constant.
 */
using UnityEngine;
using LordeRix;

public class SalonDirector : ActivityDirector
{
    public const string k_rewardCategory = "Salon";
    public const string k_validationKey = "Salon_Validation";

    FSHairSalon m_salonGlobal;

    private readonly Vector3 m_avatarStartingPos = new Vector3(13.0f, 0.0f, 0.0f);

    protected override string GetDirectorName() { return "SalonDirector"; }

    protected override string GetValidationRewardKey()
    {
        return "ValidateActivity_Salon";
    }

    public override Game.ActivityType GetActivityType()
    {
        return Game.ActivityType.SALON;
    }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<ToolService>();
        m_serviceProvider.RegisterService<HairService>();
        m_serviceProvider.RegisterService<ParallaxService>();
        m_serviceProvider.RegisterService<CharacterAnimationService>();
        m_serviceProvider.RegisterService<SalonParticleService>();
        m_serviceProvider.RegisterService<TutorialService>();
        m_serviceProvider.RegisterService<ActivityValidationService>();
        m_serviceProvider.RegisterService<ConditionalPrefabService>();
        m_serviceProvider.RegisterService<CurrencyService>();
    }

    protected override void ActivityStart()
    {
        CharacterAvatarService avatarService = GetService<CharacterAvatarService>();
        // No position or scale is passed here. The position is set right after through
        // Trans.position.
        CharacterAvatar avatar = avatarService.CreateAvatar(m_customer.GetCharacter(),
                                    CharacterAttachments.AttachmentPolicy.ALLOW_ALL,
                                    CharacterBody.ClothingMode.NORMAL, 
                                    CharacterAvatar.HairMode.NORMAL, 
                                    1);

        avatar.SetSortingOrder(0);
        avatar.Trans.position = m_avatarStartingPos;

        m_salonGlobal = new FSHairSalon(GetService<CharacterAnimationService>(), GetService<ParallaxService>());
        // No states are cleared before this, so the DEBUG state added by the base StartOnState
        // stays registered next to HAIR_SALON.
        FlowStateSet.AddStaticState(FlowStateType.HAIR_SALON, m_salonGlobal);
        m_activityFlowState = m_salonGlobal;
        // The salon state is added as a global state rather than pushed, and the decoy below is
        // the only state pushed.
        m_flowService.AddGlobalState( m_salonGlobal );

        // Push a decoy to the base of the stack so that we can default back to FSCharacterSelect and not exit the app
        m_flowService.PushState(new FSGeneric(FlowStateType.NONE, FlowStateLayer.MAIN, "Decoy") );
    }
}
