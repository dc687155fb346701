/*
 * Shows a full-screen ad as a modal flow state and then runs a follow-up command, or pops itself
 * if there is none. StartPresentingState checks whether the ad is ready, subscribes to the ad
 * SDK's callbacks and asks it to show the ad. Those callbacks move m_adState forward, and the
 * presenting and active updates poll that field to decide when to finish presenting and when to
 * end. Rewarded videos use their own close-with-result callback, which can unlock a temporary
 * category and approve the invoking transaction. Interstitials mute global audio while they are
 * shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using TabTale.Plugins.PSDK;
using LordeRix;
using SceneManager = UnityEngine.SceneManagement.SceneManager;


public class FSAd : FSGMAD
{
	/// <summary>
	/// FAILED_NOT_READY is also the starting value set on each presentation, so a failed show or
	/// unavailable ad ends the state at once; READY means show was requested and no shown or closed
	/// event has arrived yet.
	/// </summary>
	enum AdState
	{
		NONE,
		FAILED_NOT_READY,
		READY,
		SHOWING,
		FINISHED
	};

	const string k_name = "Advertisment";
	
	/// <summary>
	/// SDK location used for interstitial-style ads; rewarded videos go through the rewarded-ads
	/// service instead.
	/// </summary>
	PSDKService.PSDKLocation m_adType;
	FlowStateType m_flowStateType;
	AdState m_adState;
	IFlowActionCommand m_nextAction;
	string m_lockName;
	string m_categoryName;
	
	FloatTween m_cameraScaleTween;
	List<Camera> m_adjustableCameras;
	const float k_cameraTweenTime = 0.2f;

	float m_musicVolumeRestore;

	//------------------------------
	// Lifetime
	public FSAd(FlowStateType flowStateType):base(flowStateType, FlowStateLayer.MODAL, k_name)
	{
		m_adType = GetAdType(flowStateType);
		m_flowStateType = flowStateType;
	}

	public FSAd(FlowStateType flowStateType, IFlowActionCommand nextAction) : base(flowStateType, FlowStateLayer.MODAL, k_name)
	{
		m_adType = GetAdType(flowStateType);
		m_flowStateType = flowStateType;
		m_nextAction = nextAction;
	}

	public FSAd(FlowStateType flowStateType, string lockName, string categoryName) : base(flowStateType, FlowStateLayer.MODAL, k_name)
	{
		m_adType = GetAdType(flowStateType);
		m_flowStateType = flowStateType;
		m_lockName = lockName;
		m_categoryName = categoryName;
	}

	public static bool IsAdReady(FlowStateType flowStateType)
	{
		// Rewarded video readiness comes from the rewarded-ads service, while every other type is
		// checked by its location name in the location manager.
		if(flowStateType != FlowStateType.AD_REWARDVIDEO)
		{
			IPsdkLocationManagerService psdkLocationManager = PSDKMgr.Instance.GetLocationManagerService();
			string adType = GetAdType(flowStateType).ToString();
			return psdkLocationManager.IsLocationReady(adType);
		}
		else
		{
			return PSDKMgr.Instance.GetRewardedAdsService().IsAdReady();
		}
	}

	private static PSDKService.PSDKLocation GetAdType(FlowStateType flowStateType)
	{
		PSDKService.PSDKLocation adType;
		switch (flowStateType) {
		case FlowStateType.AD_SCENETRANSITIONS: 		adType = PSDKService.PSDKLocation.sceneTransitions; 		break;
		case FlowStateType.AD_INSCENE: 					adType = PSDKService.PSDKLocation.inScene; 					break;
		case FlowStateType.AD_SESSIONSTART: 			adType = PSDKService.PSDKLocation.sessionStart; 			break;
		case FlowStateType.AD_MOREAPPS: 				adType = PSDKService.PSDKLocation.moreApps; 				break;
		// AD_REWARDVIDEO and any unlisted type share sessionStart, which only matters for
		// non-rewarded paths.
		case FlowStateType.AD_REWARDVIDEO: 
		default: 										adType = PSDKService.PSDKLocation.sessionStart; 	break;
		}
		
		return adType;
	}

	//------------------------------
	// Overriden Unprotected Methods
	public override void StartPresentingState ()
	{
		base.StartPresentingState ();

		// This is reset on every presentation, so a state object reused after EndFlowstate set
		// NONE starts from a failed state until a show request succeeds.
		m_adState = AdState.FAILED_NOT_READY;
		string adType = m_adType.ToString();
		bool isReady = IsAdReady(m_flowStateType);

		
		
		if( isReady == false )
		{
			return;
		}
		switch(m_flowStateType)
		{
		// Only the close-with-result event is subscribed here, with no shown event, so a rewarded
		// ad stays READY until it closes.
		case FlowStateType.AD_REWARDVIDEO:
			PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedVideoClosedWithResult;
			if(LordeRix.GlobalDirector.Service<PSDKService>() != null && LordeRix.GlobalDirector.Service<PSDKService>().ShowRewardedAd() == true)
			{
				m_adState = AdState.READY;
			}
			break;
		default:
			PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent += OnAdClosed;
			PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += OnAdShown;
			// A return value of 0 leaves the state at FAILED_NOT_READY; any other value marks the
			// ad as requested.
			if(PSDKMgr.Instance.GetLocationManagerService().Show(adType) == 0)
			{
				//A problem ocurred while calling show
			}
			else
			{
				m_adState = AdState.READY;
			}
			break;
		}
	}

	public override void UpdatePresentingState ()
	{
		FlowStateProgress progress = FlowStateProgress.NONE;
		progress = m_ui != null ? m_ui.Present() : FlowStateProgress.NONE;

		// READY keeps the state presenting, so the flow does not become active until the ad is
		// shown, closes or fails.
		if(m_adState == AdState.FAILED_NOT_READY || m_adState == AdState.SHOWING || m_adState == AdState.FINISHED)
			m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
	}

	public override void UpdateActiveState ()
	{
		base.UpdateActiveState();
		// SHOWING keeps the state active and waiting; the close callback moves it to FINISHED.
		if( m_adState == AdState.FAILED_NOT_READY || m_adState == AdState.FINISHED )
		{
			EndFlowstate();
		}
	}

	//------------------------------
	// Protected Methods
	void OnAdClosed(string location, long attributes)
	{
		PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent -= OnAdClosed;
		PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent -= OnAdShown;
		// Restores the volume saved in OnAdShown, only when a shown event came first.
		if(m_adState == AdState.SHOWING)
			GlobalDirector.Service<AudioService>().SetGlobalVolume(m_musicVolumeRestore);
		m_adState = AdState.FINISHED;
	}

	void OnAdShown(string location, long attributes)
	{
		// Only the shown handler is removed here; the close handler stays subscribed so the later
		// close event still arrives.
		PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent -= OnAdShown;
		m_adState = AdState.SHOWING;
		GlobalDirector.Service<AnalyticsService>().LogEvent("Interstital_Impression");

		AudioService audioService = GlobalDirector.Service<AudioService>();
		// The current volume is saved before muting so OnAdClosed can restore it.
		m_musicVolumeRestore = audioService.GetGlobalVolume();
		audioService.SetGlobalVolume(0);
	}

	void OnRewardedVideoClosedWithResult(bool shouldReward)
	{
		if(shouldReward)
		{
			GlobalDirector.Service<AnalyticsService>().LogEvent(SceneManager.GetActiveScene().name+"_rv_item_completed", "Item", m_categoryName);
			// The temporary category is looked up from the lock name given to the three-argument
			// constructor.
			LockBank.GetInstance().TempUnlockCategory(LockBank.GetInstance().GetTempCategory(m_lockName), true);

			if(m_invocationTransaction != null)
			{
				m_invocationTransaction.Approve();
			}
		}
		// The handler is removed whether or not the reward was granted, so one subscription covers
		// exactly one ad.
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedVideoClosedWithResult;
		m_adState = AdState.FINISHED;
	}

	void EndFlowstate()
	{
		if(m_nextAction != null)
		{
			m_nextAction.Execute(this);
		}
		else
		{
			IFlowActionCommand command = new FAPopStateCommand();
			command.Execute(this);
		}

		// NONE stops UpdateActiveState from calling EndFlowstate again on later frames.
		m_adState = AdState.NONE;
	}

	//------------------------------
	// Overriden Public Methods
	public override bool AllowOtherStatesToPresentDuringDismissal()	{ return true; }
	public override FlowStateType GetFlowStateType() 			{ return m_flowStateType; }
	
	public override FlowStateLayer GetFlowStateLayer() 			{ return FlowStateLayer.MODAL; }
	
	/// <summary>
	/// Back is ignored so the ad cannot be dismissed through the flow.
	/// </summary>
	public override FlowActionResult HandleBackCommand()
	{		
		return FlowActionResult.NO_ACTION;
	}
}
