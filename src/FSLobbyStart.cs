/*
 * Runs the main-menu flow state, whose UI is already in the scene. On the "start" message it opens
 * the lobby door, tweens the camera inwards, disables the go button and sets a flag.
 * UpdateActiveState then waits for the camera tween to finish before changing scene to
 * CharacterSelect. On activation it pushes the age gate the first time no user age is known.
 * Otherwise it sends the "FSLobbyStart" tutorial message.
 */
using UnityEngine;
using LordeRix;

public class FSLobbyStart : FSGeneric
{
    private const string k_name = "Main Menu";
    private const string k_UIPrefab = "Prefabs/UI/UIMainMenu";
    private const float k_presentingTime = 0.4f;

    private UILobbyStart m_lobbyStartUI;
    private GameObject m_clawdeen;
    private Vector3 m_clawOrigin;
    private FloatTween m_clawTween;

    private LobbySceneController m_sceneController;
    private MenuCameraControl m_cameraControl;
    /// <summary>
    /// Set only by the "start" message. UpdateActiveState starts the scene change once this is true
    /// and the camera is no longer tweening.
    /// </summary>
    private bool m_goButtonPressed = false;

    /// <summary>
    /// True until the age gate has been pushed once, so this state instance shows the gate at most
    /// once.
    /// </summary>
    private bool m_sessionStart = true;

    public FSLobbyStart() : base(FlowStateType.LOBBY_START, FlowStateLayer.MAIN, FSLobbyStart.k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
        // Looked up at construction, so a MenuCameraControl must already be in the scene when this
        // state is created.
        m_cameraControl = GameObject.FindObjectOfType<MenuCameraControl>();
    }

    public override bool AcquireUIFromScene()
    {
        m_lobbyStartUI = GameObject.FindObjectOfType<UILobbyStart>();
        m_lobbyStartUI.Initialize(this);
        m_ui = m_lobbyStartUI;
        return m_lobbyStartUI != null;
    }

    public override string GetUIPrefabPath()
    {
        return FSLobbyStart.k_UIPrefab;
    }

    public override FlowActionResult HandleGenericMessage(string in_message)
    {
        // Only "start" and "information" are handled; any other message returns NOT_EXECUTED so
        // the caller can deal with it.
        switch (in_message) {
        case "start":
            // The scene controller is found only when the player presses go, not at construction.
            m_sceneController = GameObject.FindObjectOfType<LobbySceneController>();
            m_sceneController.SetDoorOpen(true, true);
            m_cameraControl.TweenToCentredIn();
            m_lobbyStartUI.DisableGoButton();
            FlashEffect.SlowFlash(1f);

            // The scene change is deferred to UpdateActiveState so that it waits for the camera
            // tween begun above.
            m_goButtonPressed = true;
            return FlowActionResult.EXECUTED;
        case "information":
            LordeRix.LocalDirector.GetInstance().GetService<FlowService>().PushState(FlowStateSet.GetStaticState(FlowStateType.INFORMATION));
            return FlowActionResult.EXECUTED;
        default:
            break;
        }
        return FlowActionResult.NOT_EXECUTED;
    }

    public override void StartPresentingState()
    {
        // Puts the camera in the CentredOut state before presenting, which is where
        // TweenToCentredIn later starts from.
        m_cameraControl.GoTo(MenuCameraControl.CameraState.CentredOut);
        LobbyDirector.GetLobbyDirectorInstance().GetLobbyPersistentState().UpdateStoreButtonVisibility();
        base.StartPresentingState();
    }

    public override void StartForegroundingState()
    {
        base.StartForegroundingState();
        // Store button visibility is refreshed here as well as on presenting, because this state
        // can come back to the foreground after a pushed state such as INFORMATION.
        LobbyDirector.GetLobbyDirectorInstance().GetLobbyPersistentState().UpdateStoreButtonVisibility();
    }

    public override void StartActiveState()
    {
        base.StartActiveState();

        bool possibleTutorial = true;
        // If the age is already set, m_sessionStart stays true, and the check simply repeats on
        // each activation with the same result.
        if (m_sessionStart && !IsAgeSet())
        {
            LordeRix.LocalDirector.GetInstance().GetService<FlowService>().PushState(FlowStateSet.GetStaticState(FlowStateType.AGE_GATE));
            // Skips the tutorial message this time, so the tutorial does not fire underneath the
            // age gate.
            possibleTutorial = false;
            m_sessionStart = false;
        }

        if (possibleTutorial)
        {
            TutorialBank.GetInstance().ProcessMessage("FSLobbyStart");
        }
    }

    public override void UpdateActiveState()
    {
        // Polled every active frame, so the scene change happens on the first frame after the
        // inward tween ends.
        if (m_goButtonPressed && !m_cameraControl.IsTweening())
        {
            FAChangeSceneWithAdStatic.Execute(this, "CharacterSelect");
        }
        base.UpdateActiveState();
    }

    private static bool IsAgeSet()
    {
        // An age above zero counts as set. A zero age, or no PSDK service at all, counts as unset
        // and leads to the age gate.
        PSDKService psdk = GlobalDirector.Service<PSDKService>();
        if (psdk != null)
        {
            return psdk.GetUserAge() > 0;
        }
        return false;
    }

    public override FlowActionResult HandleBackCommand()
    {
        return BackCommandUtils.BackCommandQuitStyle(GetFlowService(), this);
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }

    public override CurtainBehaviour GetCurtainBehaviourForPresent()
    {
        return CurtainBehaviour.CHANGE_DURING;
    }
}
