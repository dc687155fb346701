/*
 * Lobby scene director. It locks 60 fps and replaces the static flow states with the lobby, menu,
 * store and ad set. It initializes LobbySceneController and shows banners only when a user age
 * above zero is known. It wires the FlowService and adds FSLobbyPersistent as a global state.
 * Finally it plays the main theme and pushes the entry state that InitLobbyFlow picks from the
 * game's runtime flag and customer state.
 */
using LordeRix;
using UnityEngine;
using Application = UnityEngine.Application;

public class LobbyDirector: LocalDirector
{
    public enum EntryType
    {
        FIRST,
        RESUME,
        NEW,
        COUNT,
    }

    public const string k_characterFirstEntry = "LobbyFirstEntry";
    /// <summary>
    /// This is the runtime flag key. While the flag is unset, IsFirstEntry returns true.
    /// </summary>
    public const string k_runtimeLaterEntry = "RuntimeLaterEntry";

    public LobbySceneController SceneController { get; private set; }

    FSLobbyPersistent m_lobbyPersistent;
    FSTutorial m_lobbyTutorial;
    Game m_game;

    public LobbyDirector()
    {
    }
    
    protected override string GetDirectorName()
    {
        return "LobbyDirector";
    }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<HairService>();
        m_serviceProvider.RegisterService<CharacterAnimationService>();
        m_serviceProvider.RegisterService<SalonParticleService>();
        m_serviceProvider.RegisterService<TutorialService>();
        m_serviceProvider.RegisterService<ConditionalPrefabService>();
    }

    protected sealed override void StartOnState()
    {
        // lock frame rate.
        Application.targetFrameRate = 60;

        // Kludge to clear any accidental leakage of the shared states from the Salons
        FlowStateSet.ClearStaticStates();
        FlowStateSet.AddStaticState(FlowStateType.LOBBY_START, new FSLobbyStart());
        FlowStateSet.AddStaticState(FlowStateType.LOBBY_MAIN, new FSLobbyMain());
        FlowStateSet.AddStaticState(FlowStateType.LOBBY_CUSTOMER, new FSLobbyCustomer());
        FlowStateSet.AddStaticState(FlowStateType.AGE_GATE, new FSLobbyAge());
        FlowStateSet.AddStaticState(FlowStateType.INFORMATION, new FSInformation());
        FlowStateSet.AddStaticState(FlowStateType.CREDITS, new FSCredits());
        FlowStateSet.AddStaticState(FlowStateType.HELP, new FSHelp());
        // The store state is built with "Large" and the main internal product id from IAPUtils.
        FlowStateSet.AddStaticState(FlowStateType.STORE, new FSStore("Large", IAPUtils.GetMainInternalProductId()));
        FlowStateSet.AddStaticState(FlowStateType.MORE_APPS, new FSMoreApps());
        FlowStateSet.AddStaticState(FlowStateType.RATE, new FSRate());
        FlowStateSet.AddStaticState(FlowStateType.TUTORIAL, new FSTutorial());
        // One FSAd class serves two static states, told apart by the type passed to its
        // constructor.
        FlowStateSet.AddStaticState(FlowStateType.AD_INSCENE, new FSAd(FlowStateType.AD_INSCENE));
        FlowStateSet.AddStaticState(FlowStateType.AD_REWARDVIDEO, new FSAd(FlowStateType.AD_REWARDVIDEO));
        FlowStateSet.AddStaticState(FlowStateType.DEBUG, new FSDebug());

        // Get a reference to the salon controller in the scene.
        SceneController = FindObjectOfType<LobbySceneController>();
        SceneController.Init();

        UICurtain curtainUI = FindObjectOfType<UICurtain>();

        // Show the Banner ads.
        PSDKService psdkService = LordeRix.GlobalDirector.Service<PSDKService>();
        // Banners are shown only when PSDKService exists and reports an age above zero.
        if (psdkService != null && psdkService.GetUserAge() > 0)
        {
            psdkService.ShowBannerAds();
        }

        FlowService flowService = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        // Get the latest game from the game service.
        m_game = GlobalDirector.Service<GameService>().GetGame();

        flowService.SetCurtainUI(curtainUI);
            
        // Register the PSDK back command intercept with the FlowService.
        flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());
            
        // Register for tutorial scene listener.
        flowService.AddListener(new TutorialFlowServiceListener());
        flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        // Add the global shared state and push the first state to the stack.
        m_lobbyPersistent = new FSLobbyPersistent();
        // The persistent state is added as a global state before the first push, so it is already
        // present when the entry state starts.
        flowService.AddGlobalState(m_lobbyPersistent);

        GlobalDirector.Service<MusicService>().PlayMusic("Music_MainTheme");

        flowService.PushState(FlowStateSet.GetStaticState(InitLobbyFlow()));
    }

    /// <summary>
    /// With the flag set the result is LOBBY_CUSTOMER. With the flag unset and a non-VACANT game it
    /// is LOBBY_MAIN. With the flag unset and a VACANT game it is LOBBY_START. m_game must be
    /// loaded first, as StartOnState does.
    /// </summary>
    private FlowStateType InitLobbyFlow()
    {
        FlowStateType lobbyFlow;
        if (!IsFirstEntry())
        {
            lobbyFlow = FlowStateType.LOBBY_CUSTOMER;
        }
        else if (IsCharacterSelected())
        {
            lobbyFlow = FlowStateType.LOBBY_MAIN;
        }
        else
        {
            lobbyFlow = FlowStateType.LOBBY_START;
        }

        return lobbyFlow;
    }

    private bool IsCharacterSelected()
    {
        return m_game.State != Game.GameState.VACANT;
    }

    private bool IsFirstEntry()
    {
        return !m_game.GetRuntimeFlag(k_runtimeLaterEntry);
    }

    protected override void UpdateOnState()
    {

    }

    public FSLobbyPersistent GetLobbyPersistentState()
    {
        return m_lobbyPersistent;
    }

    /// <summary>
    /// Returns null when the current local director is not a LobbyDirector.
    /// </summary>
    public static LobbyDirector GetLobbyDirectorInstance()
    {
        return LordeRix.LocalDirector.GetInstance() as LobbyDirector;
    }
}
