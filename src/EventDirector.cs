/*
 * Sets up the event photo scene. It replaces the static flow states with the event set and makes
 * sure there is an active customer. It builds the customer avatar plus one or two companion
 * avatars loaded from brand default characters. The avatars go to EventSceneController in the
 * "PreShoot" arrangement. It then unloads unused assets, forces a collection, shows banners, wires
 * the FlowService and pushes EVENT_MAIN.
 */
using System;
using UnityEngine;
using LordeRix;

public class EventDirector : LocalDirector
{
	private EventSceneController m_eventSceneController;


    protected override string GetDirectorName()
    {
        return "EventDirector";
    }

    protected override void OnRegisteringLocalServices()
    {
	    m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<HairService>();
        m_serviceProvider.RegisterService<CharacterAnimationService>();
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<EventPhotoService>();
        m_serviceProvider.RegisterService<TutorialService>();
        m_serviceProvider.RegisterService<ConditionalPrefabService>();
        m_serviceProvider.RegisterService<CurrencyService>();
    }

    protected sealed override void StartOnState()
    {
        FlowStateSet.ClearStaticStates();
        // The states are registered before anything is pushed, because the final push looks up
        // EVENT_MAIN by type.
        FlowStateSet.AddStaticState(FlowStateType.EVENT_MAIN, new FSEventMain());
        FlowStateSet.AddStaticState(FlowStateType.EVENT_PHOTO, new FSEventPhotos());
        FlowStateSet.AddStaticState(FlowStateType.EVENT_GIFTBOX, new FSEventGiftBox());
        FlowStateSet.AddStaticState(FlowStateType.EVENT_REWARD, new FSEventReward());
        FlowStateSet.AddStaticState(FlowStateType.DEBUG, new FSDebug());

        // The scene must contain an EventSceneController, since Init is called on it further down.
        m_eventSceneController = FindObjectOfType<EventSceneController>();

        // Grab a copy of the game
        Game game = GlobalDirector.Service<GameService>().GetGame();

        // Switch to the next customer when the game has none.
        if (game.State == Game.GameState.VACANT)
        {
            // Activating the next customer ensures GetActiveCustomer returns one for the avatar
            // below.
            game.ActivateNextCustomer();
        }

        // Create the avatars
        Character frankisCopyOfChar = game.GetActiveCustomer().GetCharacter();
        CharacterAvatar avatar = GetService<CharacterAvatarService>().CreateAvatar(frankisCopyOfChar,
                                    CharacterAttachments.AttachmentPolicy.ALLOW_ALL,
                                    CharacterBody.ClothingMode.NORMAL, 
                                    CharacterAvatar.HairMode.FIXED, 
                                    0,
                                    Vector3.zero,
                                    Vector3.one );
        // The main avatar gets sorting order 20 and the left avatar gets 10 later on.
        avatar.SetSortingOrder(20);

        // Devices with little memory get a lighter setup to keep memory usage down.
        bool isHiRes = SystemInfo.systemMemorySize > 512;

        // Use draculaura and frankie on lower res devices.
        Character fromChar = avatar.Char.Char == Characters.CLAWDEEN ? 
							     Character.LoadBrandDefaultCharacter( isHiRes ? Characters.DRACULAURA : Characters.FRANKIE ) :
							     Character.LoadBrandDefaultCharacter( Characters.CLAWDEEN );

        // The left companion is CLAWDEEN unless the customer is CLAWDEEN. In that case it is
        // DRACULAURA when memory is above 512 MB, otherwise FRANKIE. The right companion is
        // DRACULAURA for a FRANKIE customer, otherwise FRANKIE. For example, a FRANKIE customer on
        // a large-memory device gets CLAWDEEN on the left and DRACULAURA on the right.
        Character toChar   = avatar.Char.Char == Characters.FRANKIE   ? 
                                 Character.LoadBrandDefaultCharacter(Characters.DRACULAURA) :
                                 Character.LoadBrandDefaultCharacter(Characters.FRANKIE);

        // The "as" cast gives null if an asset is missing or is of another type, and that null is
        // passed on to CreateAvatar.
        CharacterAnimationSettings leftSettings  = Resources.Load("AnimationSettings/Event_LeftAvatar") as CharacterAnimationSettings;
        CharacterAnimationSettings rightSettings = Resources.Load("AnimationSettings/Event_RightAvatar") as CharacterAnimationSettings;

        var leftAvatar  = GetService<CharacterAvatarService>().CreateAvatar(fromChar,
                                        CharacterAttachments.AttachmentPolicy.ALLOW_ALL,
                                        CharacterBody.ClothingMode.NORMAL, 
                                        CharacterAvatar.HairMode.FIXED, 
                                        0,
                                        Vector3.zero,
                                        Vector3.one, 
                                        leftSettings);

        // On devices with 512 MB or less the right avatar stays null, and Init receives null for
        // it.
        var rightAvatar = null as CharacterAvatar;
        if (isHiRes)
        {
            rightAvatar = GetService<CharacterAvatarService>().CreateAvatar(toChar,
                                            CharacterAttachments.AttachmentPolicy.ALLOW_ALL,
                                            CharacterBody.ClothingMode.NORMAL, 
                                            CharacterAvatar.HairMode.FIXED, 
                                            0,
                                            Vector3.zero,
                                            Vector3.one, 
                                            rightSettings);
        }

        // Setup the event controller.
        m_eventSceneController.Init(GetService<CharacterAvatarService>(), avatar, leftAvatar, rightAvatar);
        m_eventSceneController.SetCharacterArrangement("PreShoot");

        // Clean up to try stave off memory leaks
        Resources.UnloadUnusedAssets(); 
        // Unused assets are freed after all the avatars are created, so anything released while
        // building them can be collected.
        System.GC.Collect();

        // move the customer (front most)
        leftAvatar.SetSortingOrder(10);

        // Show the Banner ads.
        PSDKService psdkService = LordeRix.GlobalDirector.Service<PSDKService>();
        if (psdkService != null)
        {
            psdkService.ShowBannerAds();
        }

        UICurtain curtainUI = FindObjectOfType<UICurtain>();

        FlowService flowService = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        // Register the PSDK back command intercept with the FlowService.
        flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());
            
        // Register for tutorial scene listener.
        flowService.AddListener(new TutorialFlowServiceListener());
        flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        // Register the UI curtain with the FlowService.
        flowService.SetCurtainUI(curtainUI);
        // The first state is pushed only after the curtain, back intercept and listeners are in
        // place.
        flowService.PushState(FlowStateSet.GetStaticState(FlowStateType.EVENT_MAIN));
    }
}
