/*
 * Base director for the salon activity scenes. On start it clears the shared static flow states
 * and sets up the validation, flow, ad and analytics services. It then loads the active customer
 * and the activity that matches GetActivityType, and calls ActivityStart so a subclass can build
 * its scene and set m_activityFlowState. Each update runs ActivityUpdate and then CheckValidation.
 * CheckValidation sends the validation progress to the flow state and fires a tutorial message at
 * each 0.25 step. Once the reward bank reports the key complete, it validates the activity and
 * saves the game.
 */
using UnityEngine;
using LordeRix;

public abstract class ActivityDirector : LocalDirector
{
    protected FlowService m_flowService;
    protected ActivityValidationService m_validationService;
    protected Game m_game;
    protected Game.Customer m_customer;
    protected Game.Activity m_activity;
    protected FSActivity m_activityFlowState;
    PSDKService m_psdkService;
    /// <summary>
    /// Starts at -1 so the first real amount always differs and gets pushed to the flow state.
    /// </summary>
    float m_lastProgress = -1.0f;
    private const float k_progressMessageInterval = 0.25f;
    /// <summary>
    /// This is the next 0.25 step at which a progress message fires. It only moves upward, so each
    /// step's message is sent at most once per scene.
    /// </summary>
    float m_nextProgressMessageAt;

    protected override string GetDirectorName() { return "ActivityDirector"; }

    public FSActivity GetActivityFlowState()
    {
        return m_activityFlowState;
    }

    /// <summary>
    /// The key names the validation reward in three places: the validation service, the RewardBank
    /// completion check, and the prefix of the tutorial progress messages.
    /// </summary>
    protected virtual string GetValidationRewardKey()
    {
        return string.Empty;
    }

    public virtual Game.ActivityType GetActivityType()
    {
        return Game.ActivityType.COUNT;
    }

    protected sealed override void StartOnState()
    {
        // Kludge to clear any accidental leakage of the shared states from the Salons
        FlowStateSet.ClearStaticStates();

        // Throw on always-registered debug state
        FlowStateSet.AddStaticState(FlowStateType.DEBUG, new FSDebug());

        // Setup the validation service
	    m_validationService = GetService<ActivityValidationService>();
        // The reward key is set before anything polls the service, so every amount read later
        // refers to this activity's reward.
        m_validationService.SetRewardKey(GetValidationRewardKey());

	    //
	    // Grab hold of all services needed
	    //
        m_flowService = GetService<FlowService>();

        // Register the UI curtain with the FlowService.
        UICurtain curtainUI = FindObjectOfType<UICurtain>();
        m_flowService.SetCurtainUI(curtainUI);

        // Register the PSDK back command intercept with the FlowService.
        m_flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());

        // Register for tutorial scene listener.
        m_flowService.AddListener(new TutorialFlowServiceListener());
        m_flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        // Get the current game
        m_game = GlobalDirector.Service<GameService>().GetGame();
        
        // Switch to the next customer when the game has none.
        if (m_game.State == Game.GameState.VACANT)
        {
            // Activating the next customer makes sure GetActiveCustomer below returns a customer.
            m_game.ActivateNextCustomer();
        }

        // Get the current customer and this salon activity
        m_customer = m_game.GetActiveCustomer();
        m_activity = m_customer.GetActivity(GetActivityType());

        // Set up the banners.
        m_psdkService = GlobalDirector.Service<PSDKService>();
        if (m_psdkService != null)
        {
            m_psdkService.ShowBannerAds();
            m_psdkService.ReportLocation(PSDKService.PSDKLocation.inScene);
        }

        // setup validation message intervals
        float currentAmount = m_validationService.GetDisplayableAmountFloat();
        // Skips the steps already passed on entry. With an amount of 0.6 the threshold moves from
        // 0.25 to 0.5 to 0.75, so the 25 and 50 messages are not sent again.
        m_nextProgressMessageAt = k_progressMessageInterval;

        while (currentAmount >= m_nextProgressMessageAt)
        {
            m_nextProgressMessageAt += k_progressMessageInterval;
        }

        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        analytics.LogLoopStepActivityEnteredEvent( GetActivityType() );

        // ActivityStart runs last, so subclasses can rely on m_customer, m_activity and
        // m_flowService already being set.
        ActivityStart();
    }

    protected virtual void ActivityStart()
    {
    }

    protected override void UpdateOnState()
    {
        ActivityUpdate();

        CheckValidation();
    }

    protected virtual void ActivityUpdate()
    {
    }

    /// <summary>
    /// Clearing m_lastProgress makes the new state receive the current amount on the next
    /// CheckValidation.
    /// </summary>
    public void SetActivityFlowState(FSActivity in_flowstate)
    {
        m_activityFlowState = in_flowstate;
        m_lastProgress = -1.0f;
    }

    protected void CheckValidation()
    {
        if (m_validationService.PollAndClearProgressPulse())
        {
            m_activityFlowState.PulseValidateButton();
        }

        // test progress update
        float currentAmount = m_validationService.GetDisplayableAmountFloat();
        // The flow state is only updated when the amount has changed and a flow state exists.
        if (currentAmount != m_lastProgress && m_activityFlowState != null)
        {
            if (m_activityFlowState.SetValidationProgress(currentAmount))
            {
                // The amount is only recorded when the flow state accepts it, so a rejected value
                // is offered again next frame.
                m_lastProgress = currentAmount;
            }

            while (currentAmount >= m_nextProgressMessageAt)
            {
                // The loop catches up on several steps crossed in one frame. A jump from 0.2 to
                // 0.8 sends key_25, key_50 and key_75, each also passed to OnProgressMessage.
                int intPart = Mathf.FloorToInt(m_nextProgressMessageAt * 100.0f);
                TutorialBank.GetInstance().ProcessMessage(GetValidationRewardKey() + "_" + intPart.ToString());
                m_activityFlowState.OnProgressMessage(intPart);
                m_nextProgressMessageAt += k_progressMessageInterval;
            }
        }

        // test with game compare if we're validated
        if (!m_activity.IsValidated() && 
            RewardBank.GetInstance().IsComplete(GetValidationRewardKey()))
        {
            // validate, then update
            if (m_activity.Validate())
            {
                // This runs only when Validate returns true, guarded by IsValidated. Progress, the
                // promo point, the "<TYPE>_Completion" event, the completion log and the save
                // therefore happen once per activity.
                Game game = GlobalDirector.Service<GameService>().GetGame();
                game.UpdateProgress();
                GlobalDirector.Service<PSDKService>().OnPromoSmallSatisfactionPointReached();
                AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
                analytics.LogEvent(GetActivityType().ToString() + "_Completion");
                analytics.LogLoopStepActivityCompletedEvent(GetActivityType());
                GlobalDirector.Service<GameService>().SaveGame();
            }
        }
    }
}
