/*
 * Entry state of the lobby. The constructor caches the game, scene controller, camera, customer
 * node and animation service, and maps the "customer" and "store" messages. Presenting waits for
 * the camera tween, character scaling and customer presentation to finish. Activation then fires a
 * success animation, sets a runtime flag and changes straight to the LOBBY_CUSTOMER state.
 */
using UnityEngine;
using TabTale;
using LordeRix;

public class FSLobbyMain : FSGMAD
{
    private const string k_name = "Lobby Main";
    private const string k_UIPrefab = "Prefabs/UI/UILobbyMain";

    private UILobbyMain m_lobbyMainUI;
    private LobbySceneController m_sceneController;
    private MenuCameraControl m_cameraControl;
    private CharacterAnimationService m_animationService;
    private Transform m_customerNode;
    private Game m_game;

    public FSLobbyMain() : base(FlowStateType.LOBBY_MAIN,
                                 FlowStateLayer.MAIN,
                                 k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        m_game = GlobalDirector.Service<GameService>().GetGame();
        m_sceneController = GameObject.FindObjectOfType<LobbySceneController>();
        m_cameraControl = GameObject.FindObjectOfType< MenuCameraControl>();
        // An object named CustomerNode must exist when the state is built, otherwise reading its
        // transform throws.
        m_customerNode = GameObject.Find("CustomerNode").transform;
        m_animationService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();

        m_MAD.Add("customer", new FAChangeStateCommand(FlowStateType.LOBBY_CUSTOMER));
        m_MAD.Add("store", new FAPushModalCommand(FlowStateType.STORE));
    }

    public override bool AcquireUIFromScene()
    {
       m_lobbyMainUI = GameObject.FindObjectOfType<UILobbyMain>();
       m_lobbyMainUI.Initialize(this); 
       m_ui = m_lobbyMainUI;
       return m_lobbyMainUI != null;
    }

    public override string GetUIPrefabPath()
    {
        return k_UIPrefab;
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }

    public override void StartInitializationState()
    {
        base.StartInitializationState();
        m_cameraControl.GoTo(MenuCameraControl.CameraState.CentredIn);
    }

   public override void StartPresentingState()
   {
        // The scene's customer is replaced only when a customer is active and differs from the one
        // shown, so an unchanged customer is left as is.
        if (m_game.ActiveCustomer != Characters.NONE)
        {
            if (m_game.GetActiveCustomer().GetCharacter() != m_sceneController.CustomerCharacter)
            {
                m_sceneController.SetCustomer(m_game.GetActiveCustomer().GetCharacter());
            }
        }

        m_sceneController.BeginPresentingCustomer();
        // Scale and customer presentation are set up before base.StartPresentingState runs.
        m_customerNode.transform.localScale = Vector3.one * 0.14f;
        base.StartPresentingState();
    }

    public override void UpdatePresentingState()
    {
        FlowStateProgress result = m_ui != null ? m_ui.Present() : FlowStateProgress.NONE;

        // Presenting ends once the camera is not tweening, nothing is scaling and the scene
        // controller has cleared m_doPresentCustomer. The character is then moved in front of the
        // door before the success action.
        if (!m_cameraControl.IsTweening() && 
            !m_animationService.IsScaling() && 
            !m_sceneController.m_doPresentCustomer)
        {
            m_sceneController.MoveCharacterInFrontOfDoor();
            m_fsm.ExecuteAction(2); // success
        }
    }

    public override void StartActiveState()
    {
        base.StartActiveState();

        CharacterAnimationService animationService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
        animationService.HandleEvent(CharacterAnimationService.EventTrigger.SUCCESS);
        
        m_game.SetRuntimeFlag("RuntimeLaterEntry", true);
        
        // Every activation hands control on to the customer state, so this state never stays
        // active.
        GetFlowService().ChangeState(FlowStateSet.GetStaticState(FlowStateType.LOBBY_CUSTOMER));
    }

    public override FlowActionResult HandleBackCommand ()
    {
        return BackCommandUtils.BackCommandQuitStyle(GetFlowService(), this);
    }
        
}
