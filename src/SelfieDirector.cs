/*
 * Selfie scene director, not derived from ActivityDirector. It wires the FlowService, makes sure
 * there is an active customer and initializes the face-recognition filter list. It hides banners,
 * stops the music and pushes FSSelfie. It then logs the entry and validates the selfie activity
 * straight away, without waiting for reward progress.
 */
using UnityEngine;
using LordeRix;

public class SelfieDirector : LocalDirector
{
	private FSSelfie m_mainFlowState;

    public SelfieDirector()
    {
    }

    protected override string GetDirectorName()
    {
        return "SelfieDirector";
    }

    protected override void OnRegisteringLocalServices()
	{
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<HairService>();
        m_serviceProvider.RegisterService<FaceRecognitionService>();
        m_serviceProvider.RegisterService<TutorialService>();
        m_serviceProvider.RegisterService<CurrencyService>();
    }

    protected sealed override void StartOnState()
    {
		FlowService flowService = GetService<FlowService>();

        UICurtain curtainUI = FindObjectOfType<UICurtain>();
        flowService.SetCurtainUI(curtainUI);

        // Register the PSDK back command intercept with the FlowService.
        flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());
            
        // Register for tutorial scene listener.
        flowService.AddListener(new TutorialFlowServiceListener());
        flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        Game game = GlobalDirector.Service<GameService>().GetGame();
        
        // Switch to the next customer when the game has none.
        if (game.State == Game.GameState.VACANT)
        {
            game.ActivateNextCustomer();
        }

        // The scene must contain a FaceRecognitionFiltersList. It receives the locally registered
        // FaceRecognitionService.
        FindObjectOfType<FaceRecognitionFiltersList>().Initialize(m_serviceProvider.GetService<FaceRecognitionService>());

        // Hide the Banner ads. Report location.
        PSDKService psdkService = GlobalDirector.Service<PSDKService>();
        if (psdkService != null)
        {
            psdkService.HideBannerAds();
            psdkService.ReportLocation(PSDKService.PSDKLocation.inScene);
        }

        // Music is stopped, and the banners above are hidden rather than shown as in the other
        // scenes.
        GlobalDirector.Service<MusicService>().StopAllMusic();

        m_mainFlowState = new FSSelfie();

        flowService.PushState(m_mainFlowState);

        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        analytics.LogLoopStepActivityEnteredEvent(Game.ActivityType.SELFIE);

        Game.Activity selfieActivity = game.GetActiveCustomer().GetActivity(Game.ActivityType.SELFIE);

        // Entering the scene is enough to validate it. The IsValidated check limits progress, the
        // promo point and the completion log to the first entry for this customer.
        if (!selfieActivity.IsValidated())
        {
            selfieActivity.Validate();
            game.UpdateProgress();

            GlobalDirector.Service<PSDKService>().OnPromoSmallSatisfactionPointReached();

            analytics.LogLoopStepActivityCompletedEvent(Game.ActivityType.SELFIE);
		}
	}
}
