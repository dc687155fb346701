/*
 * Nails activity. ActivityStart initializes NailsSceneController and gives it the customer. It
 * hides the hand, finger and nail views, replaces the static states with FSHand and FSNails,
 * pushes the hand state and plays the salon music. It also measures the score gained by copying a
 * nail to every finger. StartTrackingNailScore records the cumulative score, OnNailCopiedToAll
 * sets a flag, and TryClaimCopiedNailScore returns the gain once.
 */
using UnityEngine;
using LordeRix;

public class NailsDirector : ActivityDirector
{
    private NailsSceneController m_sceneController;
    private float m_nailStartScore;
    private bool m_nailCopiedToAll;

    protected override string GetDirectorName() { return "NailsDirector"; }

    protected override string GetValidationRewardKey()
    {
        return "ValidateActivity_Nails";
    }

    public override Game.ActivityType GetActivityType()
    {
        return Game.ActivityType.NAILS;
    }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<SalonParticleService>();
        m_serviceProvider.RegisterService<CurrencyService>();
        m_serviceProvider.RegisterService<CharacterHandAvatarService>();
        m_serviceProvider.RegisterService<ActivityValidationService>();
        m_serviceProvider.RegisterService<TutorialService>();
    }

    protected sealed override void ActivityStart()
    {
        // Get the reference to the nails salon scene controller.
        m_sceneController = FindObjectOfType<NailsSceneController>();
        m_sceneController.Init();

        // Update the nail view.
        m_sceneController.SetCustomer(m_customer.GetCharacter());
		// All three views start disabled.
		m_sceneController.CustomerHandAvatar.Enable(false);
		m_sceneController.CustomerFingerView.Enable(false);
		m_sceneController.CustomerNailView.Enable(false);

        // Clearing here also drops the DEBUG state that the base StartOnState registered just
        // before calling ActivityStart, so only the two nail states remain.
        FlowStateSet.ClearStaticStates();

        FSHand hand = new FSHand();
        FSNails nails = new FSNails();
        FlowStateSet.AddStaticState(FlowStateType.NAILS_HAND, hand);
        FlowStateSet.AddStaticState(FlowStateType.NAILS_NAIL, nails);

        // The hand state is the one that receives validation progress from the base.
        m_activityFlowState = hand;
        m_flowService.PushState(hand);

        GlobalDirector.Service<MusicService>().PlayMusic("Music_SalonTheme");
    }

    protected sealed override void OnLocalDirectorDispose()
    {
        // Relies on m_sceneController having been set in ActivityStart.
        m_sceneController.OnUnload();
    }

    public NailsDirector GetNailsDirector()
    {
        return this;
    }

    public static NailsDirector GetNailsDirectorInstance()
    {
        return LocalDirector.GetInstance() as NailsDirector;
    }

	public void StartTrackingNailScore()
	{
		m_nailStartScore = RewardBank.GetInstance().GetRewardCumulativeScore(GetValidationRewardKey());
	}

	public void OnNailCopiedToAll()
	{
		m_nailCopiedToAll = true;
	}

	/// <summary>
	/// If the start score was 10 and the cumulative score is now 14, this returns 4 and clears the
	/// flag, so a second call returns 0. Without a prior StartTrackingNailScore the start score is
	/// 0, and the whole cumulative score is returned.
	/// </summary>
	public float TryClaimCopiedNailScore()
	{
        if (m_nailCopiedToAll)
        {
		    m_nailCopiedToAll = false;
		    float nailsScore = RewardBank.GetInstance().GetRewardCumulativeScore(GetValidationRewardKey());
            float deltaScore = nailsScore - m_nailStartScore;

		    return deltaScore;
        }
        
        return 0.0f;
	}

}
