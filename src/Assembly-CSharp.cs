/*
 * Connects the game to an ad and app-lifecycle SDK, and counts named gameplay events toward
 * targets. PSDKService attaches its handlers to the SDK event system in OnCompleteInitialisation.
 * It then sends location ads through FlowService, shows and hides banners, and tweens the height
 * of named cameras on each ServiceUpdate. It also keeps user age in the save game and rate-us and
 * promo counters in PlayerPrefs. A banner requested before the SDK reports ready is held in
 * m_showBanner until OnPsdkReady runs. StatService adds to a persisted per-event total on each
 * HandleEvent and fires StatCondition listeners each time a condition's cycling counter reaches
 * its target.
 */
using System;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using LordeRix;
using UnityEngine;
using Application = UnityEngine.Application;

public class PSDKService : Service
{
    /// <summary>
    /// Duration given to every banner camera tween; the tween advances by the APP time channel's
    /// delta on each ServiceUpdate.
    /// </summary>
    const float k_cameraTweenTime = 0.2f;
    /// <summary>
    /// Running camera-height tween, or null when no banner animation is active; UpdateBannerTween
    /// and IsBannerAnimating both test for null.
    /// </summary>
    FloatTween m_cameraScaleTween;

    /// <summary>
    /// Cameras resized by the banner tween; banner show, hide and close refill it from the scene
    /// instead of reusing old entries.
    /// </summary>
    public List<Camera> AdjustableCameras = new List<Camera>();
#region constants
    /// <summary>
    /// Save-game keys for the age and the year and day-of-year on which it was set; GetUserAge
    /// compares these stamps with today.
    /// </summary>
    const string k_ageKey = "user_age";
    const string k_ageYearStamp = "user_age_yearStamp";
    const string k_ageDayStamp = "user_age_dayStamp";
#endregion
    /// <summary>
    /// Member names are sent to the SDK as location strings through ToString(), so renaming a
    /// member changes the string the SDK receives.
    /// </summary>
    public enum PSDKLocation
    {
        sessionStart,
        moreApps,
        moreAppsInThisSeries,
        perLevel,
        inScene,
        sceneTransitions,
        xmlMarketingHook1,
        xmlMarketingHook2,
        xmlMarketingHook3,
        xmlMarketingHook4,
        xmlMarketingHook5,
        postLevel,
        replayLevel,
        interstitial
    }

    /// <summary>
    /// Becomes true only in OnPsdkReady; until then ShowBannerAds only records the request.
    /// </summary>
    bool m_psdkReady;
    bool m_splashActive;
    /// <summary>
    /// Set on a new session or app restart, and cleared as soon as any session-start ad is
    /// requested, even one that is not shown.
    /// </summary>
    bool m_showSessionStartAd;
    /// <summary>
    /// Pending banner request made before the SDK was ready; HideBannerAds clears it.
    /// </summary>
    bool m_showBanner;

    /// <summary>
    /// Number of satisfaction points needed before ShouldAskToRateUs returns true; the counter is
    /// persisted under "RateSatisCount".
    /// </summary>
    private const int k_showRateUsSatisfactionCount = 2;
    private int m_rateUsSatisfactionCount;
    private bool m_neverShowRateUs;
    private bool m_rateUsShown;

    /// <summary>
    /// Threshold for the first promo of a run; ShouldShowPromo asks for 5 points for every later
    /// promo.
    /// </summary>
    private const int k_showPromoSatisfactionCount = 3;
    private int m_promoSatisfactionCount;
    /// <summary>
    /// Found the first time a sound is requested and then reused.
    /// </summary>
    AudioSource m_psdkAudioSource;
    
    public override void OnCompleteInitialisation()
    {
        PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += onPsdkResume;

        // The lifecycle parameters are set only when Setup returns true.
        if (PSDKMgr.Instance.Setup())
        {
            IPsdkAppLifeCycleManager lifecycleManager = PSDKMgr.Instance.GetAppLifecycleManager();
            lifecycleManager.SetConfigParams( 5*60, 60*60, 10 );
        }

        PSDKMgr.Instance.SetLanguage(PreciseLocale.GetLanguage());

        // The splash flag follows these two events only; IsSplashActive reads it.
        PsdkSingleton<PsdkEventSystem>.Instance.onSplashAdded += () => { m_splashActive = true; } ;
        PsdkSingleton<PsdkEventSystem>.Instance.onSplashRemoved += () => { m_splashActive = false; };

        // Each group of handlers is attached before the matching service's Setup call.
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent += OnLocationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent += OnLocationFailed;
        PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += OnShown;
        PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent += OnClosed;
        PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent += OnConfigurationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.pauseGameMusicEvent += OnPauseGameMusicEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBlockTouches += OnBlockTouches;
        PsdkSingleton<PsdkEventSystem>.Instance.onPlaySoundEvent += AppShelfOnPlaySound;

        IPsdkLocationManagerService locationMngr = PSDKMgr.Instance.GetLocationManagerService();
        locationMngr.Setup();

        PsdkSingleton<PsdkEventSystem>.Instance.onBannerConfigurationUpdateEvent += onBannerConfigurationUpdateEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBannerShownEvent += onBannerShownEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBannerHiddenEvent += onBannerHiddenEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBannerFailedEvent += onBannerFailedEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBannerCloseEvent += onBannerCloseEvent;
        PsdkSingleton<PsdkEventSystem>.Instance.onBannerWillDisplayEvent += onBannerWillDisplayEvent;

        IPsdkBanners banner = PSDKMgr.Instance.GetBannersService();
        banner.Setup();

        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent += AdWillShow;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedVideoClosedWithResult;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent += AdIsNotReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent += AdIsReady;

        IPsdkRewardedAds rewarded = PSDKMgr.Instance.GetRewardedAdsService();
        rewarded.Setup();

        // Flags are stored as ints, and any positive value counts as true; missing keys default to
        // 0, or false.
        m_rateUsSatisfactionCount = PlayerPrefs.GetInt("RateSatisCount", 0);
        m_neverShowRateUs = PlayerPrefs.GetInt("RateNeverShow", 0) > 0;
        m_rateUsShown = PlayerPrefs.GetInt("RateShown", 0) > 0;

        m_promoSatisfactionCount = PlayerPrefs.GetInt("PromoSatisCount", 0);
        
		// The readiness handler is attached before AppIsReady, which stays the last call here.
		PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += OnPsdkReady;
        
        PSDKMgr.Instance.AppIsReady();
    }
    
    public override void ServiceUpdate()
    {
        // Banner animation is the only per-frame work this service does.
        UpdateBannerTween();
    }

    public bool IsSplashActive()
    {
        return m_splashActive;
    }

    public bool ShowLocationAd(PSDKLocation adType)
    {
        // A session-start request consumes the scheduled flag before any gate below can return
        // false.
        if (adType == PSDKLocation.sessionStart)
        {
            m_showSessionStartAd = false;
        }

        // Every type except moreApps goes on only while the "LocationAdFree" lock is locked;
        // moreApps skips this check.
        if ( adType != PSDKLocation.moreApps && !LockBank.GetInstance().IsLocked("LocationAdFree") )
        {
            return false;
        }

        // Only inScene, sceneTransitions, sessionStart and moreApps map to a flow state; perLevel,
        // for example, maps to COUNT and returns false.
        FlowStateType fsType = DetermineFSType(adType);

        if (fsType != FlowStateType.COUNT)
        {
            return PushFSAd(new FSAd(fsType), adType.ToString());
        }

        return false;
    }

    public bool ShowLocationAd(PSDKLocation adType, IFlowActionCommand nextAction)
    {
        // As above: a requested session-start ad is no longer scheduled.
        if (adType == PSDKLocation.sessionStart)
        {
            m_showSessionStartAd = false;
        }

        if (adType != PSDKLocation.moreApps && !LockBank.GetInstance().IsLocked("LocationAdFree"))
        {
            return false;
        }

        FlowStateType fsType = DetermineFSType(adType);

        if (fsType != FlowStateType.COUNT)
        {
            // Same path as the overload above, except the FSAd carries nextAction for the flow to
            // run.
            return PushFSAd(new FSAd(fsType, nextAction), adType.ToString());
        }

        return false;
    }

    /// <summary>
    /// Pushes the ad state only when the SDK says the location is ready and FlowService accepts the
    /// push; if either check fails, nothing is pushed and the result is false.
    /// </summary>
    private bool PushFSAd(FSAd fsAd, string location)
    {
        IPsdkLocationManagerService locationMngr = PSDKMgr.Instance.GetLocationManagerService();
        if (locationMngr.IsLocationReady(location))
        {
            FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
            if (flow.IsReadyForStatePush(fsAd))
            {
                flow.PushState(fsAd);
                return true;
            }
        }

        return false;
    }

    private FlowStateType DetermineFSType(PSDKLocation adType)
    {
        FlowStateType fsType;

        switch (adType)
        {
            case PSDKLocation.inScene:
                fsType = FlowStateType.AD_INSCENE;
                break;
            case PSDKLocation.sceneTransitions:
                fsType = FlowStateType.AD_SCENETRANSITIONS;
                break;
            case PSDKLocation.sessionStart:
                fsType = FlowStateType.AD_SESSIONSTART;
                break;
            case PSDKLocation.moreApps:
                fsType = FlowStateType.AD_MOREAPPS;
                break;
            default:
                // COUNT serves as the "no flow state" marker that both ShowLocationAd overloads
                // test for.
                fsType = FlowStateType.COUNT;
                break;
        }

        return fsType;
    }

    public void ReportLocation(PSDKLocation location)
    {
        string psdkLocation = location.ToString();

        IPsdkLocationManagerService locationMngr = PSDKMgr.Instance.GetLocationManagerService();
        locationMngr.ReportLocation(psdkLocation);
    }

    private void OnLocationLoaded(string location, long attributes)
    {
        IPsdkLocationManagerService locationMngr = PSDKMgr.Instance.GetLocationManagerService();
        // The loaded location's name is reported straight back to the location manager.
        locationMngr.ReportLocation(location);
    }

    public bool IsSessionStartAdScheduled()
    {
        return m_showSessionStartAd;
    }

    private void OnLocationFailed(string location, string psdkError)
    {
    }
    private void OnShown(string location, long attributes)
    {
    }
    private void OnClosed(string location, long attributes)
    {
        // After a location ad closes, this reruns the banner-shown layout so the cameras tween
        // back to the banner-reduced height.
        if (!AreBannerAdsRemoved())
        {
            onBannerShownEvent();
        }
    }

    private void OnConfigurationLoaded()
    {
    }

    private void OnPauseGameMusicEvent(bool pauseMusic)
    {
    }

    private void OnBlockTouches(bool pauseTouches)
    {
    }


    private void onBannerConfigurationUpdateEvent()
    {
    }
    private void onBannerFailedEvent()
    {
    }

    private void onBannerShownEvent()
    {
        // Cameras are looked up again on each banner show, so cameras from a newly loaded scene
        // are picked up.
        AdjustableCameras = GetAdjustableCameras();
        float newPos = GetBannerNormalizedHeight();
        if (AdjustableCameras.Count > 0)
        {
            // All cameras share one tween that starts from the first camera's height. With a
            // banner fraction of 0.1 and a full-height first camera, the tween runs from 1 to 0.9.
            // With no cameras, any tween already running is left as it is.
            m_cameraScaleTween = new FloatTween( 0.0f, k_cameraTweenTime, AdjustableCameras[0].rect.height, 1.0f - newPos, EasingType.LINEAR, EasingOption.NORMAL );
        }
        else
        {
        }
    }
    private void onBannerHiddenEvent()
    {
        AdjustableCameras = GetAdjustableCameras();
        if (AdjustableCameras.Count > 0)
        {
            // Tweens the first camera's current height back to full height, 1.
            m_cameraScaleTween = new FloatTween(0.0f, k_cameraTweenTime, AdjustableCameras[0].rect.height, 1.0f, EasingType.LINEAR, EasingOption.NORMAL);
        }
        else
        {
        }
    }
    private void onBannerCloseEvent()
    {
    }
    private void onBannerWillDisplayEvent()
    {
    }

    // Update BannerTween
    void UpdateBannerTween()
    {
        // do nothing if tween isn't going
        if (m_cameraScaleTween == null)
        {
            // Returns early when no tween is running, so the camera rects stay as they are.
            return;
        }

        m_cameraScaleTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));
        // The exact end value is used once the tween finishes, so the last frame lands on the
        // target height.
        var newHeight = (m_cameraScaleTween.IsFinished()) ? m_cameraScaleTween.GetEndValue() : m_cameraScaleTween.GetValue();

        foreach (var camera in AdjustableCameras)
        {
            // Cameras destroyed since the list was built are skipped.
            if (camera == null)
                continue;

            var currentRect = camera.rect;
            // Keeps x and width and sets y to 1 minus the height, which pins the camera to the top
            // of the viewport, whose origin is at the bottom left. A height of 0.9 gives y 0.1,
            // which leaves the bottom tenth free.
            camera.rect = new Rect(currentRect.position.x, 1.0f - newHeight, currentRect.width, newHeight);
        }


        if (m_cameraScaleTween.IsFinished())
        {
            // The tween is cleared only after its final height has been applied, so
            // IsBannerAnimating stays true through that frame.
            m_cameraScaleTween = null;
        }
    }

    public bool IsBannerAnimating()
    {
        return m_cameraScaleTween != null;
    }

    public float GetBannerNormalizedHeight()
    {
        IPsdkBanners bannerService = PSDKMgr.Instance.GetBannersService();

        float bannerHeightNormalized;
        // Banner height is given in density-independent units and becomes pixels through dpi/160.
        float bannerHeightInDp = bannerService.GetAdHeight();
        float adDensityToScreenDensityFactor = 1f;

        adDensityToScreenDensityFactor = (Screen.dpi / 160f);
        // For example, 50 units at 320 dpi is 100 pixels, and on a screen 2000 pixels tall that
        // gives 0.05. If Screen.dpi reports 0, the result is 0.
        bannerHeightNormalized = bannerHeightInDp * adDensityToScreenDensityFactor / Screen.height;

        return bannerHeightNormalized;
    }

    public List<Camera> GetAdjustableCameras()
    {
        List<Camera> returnValue = new List<Camera>();
        // Returns an empty list when no "Cameras" object exists. Otherwise it returns the
        // background, character and foreground cameras in that order, skipping any child that is
        // missing.
        GameObject cameraParent = GameObject.Find("Cameras");
        if (cameraParent != null)
        {
            Transform background = cameraParent.transform.Find("BackgroundUICamera");
            Transform mg = cameraParent.transform.Find("CharacterCamera");
            Transform foreground = cameraParent.transform.Find("ForegroundUICamera");
            if (background)
                returnValue.Add(background.GetComponent<Camera>());
            if (mg)
                returnValue.Add(mg.GetComponent<Camera>());
            if (foreground)
                returnValue.Add(foreground.GetComponent<Camera>());
        }
        return returnValue;
    }

    public void ShowBannerAds()
    {
        // Before the SDK is ready, only the request is remembered; OnPsdkReady calls this method
        // again.
        if (!m_psdkReady)
        {
            m_showBanner = true;
            return;
        }

        IPsdkBanners bannerService = PSDKMgr.Instance.GetBannersService();

        if (AreBannerAdsRemoved())
        {
            return;
        }

        // The camera tween starts before the banner service is told to show.
        onBannerShownEvent();
        bannerService.Show();
    }

    public bool AreBannerAdsRemoved()
    {
        IPsdkBanners bannerService = PSDKMgr.Instance.GetBannersService();

        // In the editor the service always counts as active. Banners are removed if the service is
        // inactive or the "BannerAdFree" lock is unlocked, so the editor with that lock locked
        // returns false.
        bool bannersServiceIsActive = Application.isEditor || bannerService.IsActive();
        return !bannersServiceIsActive || !LockBank.GetInstance().IsLocked("BannerAdFree");
    }

    public void HideBannerAds()
    {
        // Clears any pending request even when the service is inactive or the SDK is not ready.
        m_showBanner = false;

        IPsdkBanners bannerService = PSDKMgr.Instance.GetBannersService();

        if (bannerService.IsActive())
        {
            // Drops any running tween so it cannot resize the cameras after they are restored
            // below.
            m_cameraScaleTween = null;
            AdjustableCameras = GetAdjustableCameras();
            for (int i = 0; i < AdjustableCameras.Count; ++i)
            {
                Rect currentRect = AdjustableCameras[i].rect;
                // Restores full height at once, with no tween, before the banner is hidden. y is
                // reset to 0.
                AdjustableCameras[i].rect = new Rect(currentRect.position.x, 0.0f, currentRect.width, 1);
            }

            bannerService.Hide();
        }
    }

    void AdIsReady()
    {
        // Both readiness changes move the lock bank to a new generation.
        LockBank.GetInstance().IncreaseGeneration();
    }

    void AdIsNotReady()
    {
        LockBank.GetInstance().IncreaseGeneration();
    }

    void AdWillShow()
    {
        
    }

    void OnRewardedVideoClosedWithResult(bool shouldReward)
    {
    }

    public bool ShowRewardedAd()
    {
        IPsdkRewardedAds rewardedAds = PSDKMgr.Instance.GetRewardedAdsService();

        // Returns false when the SDK has no rewarded-ads service or no ad is ready. Any reward
        // outcome arrives later through the closed-with-result event.
        if (rewardedAds == null)
        {
            return false;
        }

        if (rewardedAds.IsAdReady())
        {
            rewardedAds.ShowAd();
            return true;
        }

        return false;
    }

    public bool IsAdReady()
    {
        IPsdkRewardedAds rewardedAds = PSDKMgr.Instance.GetRewardedAdsService();

        if (rewardedAds == null)
        {
            return false;
        }

        return rewardedAds.IsAdReady();
    }

    void AppShelfOnPlaySound(AudioClip ac)
    {
        if (m_psdkAudioSource == null)
        {
            // Reuses the first AudioSource found and replaces its clip; if none exists, the search
            // runs again on the next call.
            m_psdkAudioSource = FindObjectOfType<AudioSource>();
        }

        if (m_psdkAudioSource != null)
        {
            m_psdkAudioSource.clip = ac;
            m_psdkAudioSource.Play();
        }
    }

    public void SetUserAge( int age )
    {
        Game game = GlobalDirector.Service<GameService>().GetGame();
        // Stores the age with today's year and day-of-year stamp and saves at once, then reports
        // the current year minus the age as the birth year.
        DateTime t = DateTime.Now;
        game.SetPersistentInt( k_ageKey, age );
        game.SetPersistentInt( k_ageYearStamp, t.Year );
        game.SetPersistentInt( k_ageDayStamp, t.DayOfYear );
        GlobalDirector.Service<GameService>().SaveGame();

        IPsdkAudience audience = PSDKMgr.Instance.GetAudience();
        audience.SetBirthYear(t.Year - age);
    }

    public int GetUserAge()
    {
        Game game = GlobalDirector.Service<GameService>().GetGame();
        DateTime t = DateTime.Now;
        int day = game.GetPersistentInt( k_ageDayStamp );
        int year = game.GetPersistentInt( k_ageYearStamp );
        // Days since the stamp, counting every year as 365 days. For example, a stamp on day 300
        // checked on day 10 of the next year gives 365 - 290 = 75, so the age is unchanged;
        // checked on day 300 of that year, it gives 365.
        int delta = (t.Year - year) * 365 + (t.DayOfYear - day);
        // age is only updated on the year
        if (year > 0 && delta >= 365)
        {
            // Adds the number of calendar years since the stamp and stamps today again. A year of
            // 0, meaning no stamp was ever stored, skips this step.
            SetUserAge(game.GetPersistentInt(k_ageKey) + t.Year - year);
        }
        return game.GetPersistentInt(k_ageKey);;
    }

    public bool IsUserOverCoppaLimit()
    {
        int age = GetUserAge();
        // True for a stored age of 13 or more; with no age stored, the value read is 0 unless the
        // save game's default differs.
        return ( age >= 13 );
    }

    //Rate Us Section
    public void OnRateUsSmallSatisfactionPointReached()
    {
        // Each point is written to PlayerPrefs at once, so it survives a restart.
        m_rateUsSatisfactionCount += 1;
        PlayerPrefs.SetInt("RateSatisCount", m_rateUsSatisfactionCount);
        PlayerPrefs.Save();
    }

    public void OnPromoSmallSatisfactionPointReached()
    {
        m_promoSatisfactionCount += 1;
        PlayerPrefs.SetInt("PromoSatisCount", m_promoSatisfactionCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Kept in memory only, so each run's first promo needs just 3 points again.
    /// </summary>
    private bool _isPromoShown = false;
    public bool ShouldShowPromo()
    {
        // For example, after 3 points the first call returns true and resets the count; the next
        // promo needs 5 more points.
        if (_isPromoShown)
        {
            // shown second time, need higher satisfaction value
            if (m_promoSatisfactionCount < 5)
            {
                return false;
            }
        }
        else
        {
            if (m_promoSatisfactionCount < k_showPromoSatisfactionCount)
            {
                return false;
            }
        }
        _isPromoShown = true;
        // Showing a promo resets the count and persists 0.
        m_promoSatisfactionCount = 0;
        PlayerPrefs.SetInt("PromoSatisCount", m_promoSatisfactionCount);
        PlayerPrefs.Save();
        return true;
    }

    public bool ShouldAskToRateUs()
    {
        // A rating or a "never" choice blocks the prompt for good, because both flags are
        // persisted.
        if (m_rateUsShown)
        {
            return false;
        }
        if (m_neverShowRateUs)
        {
            return false;
        }
        if (m_rateUsSatisfactionCount < k_showRateUsSatisfactionCount)
        {
            return false;
        }
        // Reaching 2 points resets the counter, so after a dismissal another 2 points are needed.
        m_rateUsSatisfactionCount = 0; // reset count so next Rate view will be shown after enough marker reached
        PlayerPrefs.SetInt("RateSatisCount", m_rateUsSatisfactionCount);
        PlayerPrefs.Save();
        return true;
    }

    public bool UseNativeRateScreen()
    {
        // Always false here, so Rate always takes the store-URL branch.
        return false;
    }

    public void Rate()
    {
        if (!UseNativeRateScreen())
        {
            // Opens the store listing built from the SDK's bundle identifier.
            Application.OpenURL("market://details?id=" + PSDKMgr.Instance.BundleIdentifier);
        }
        else
        {
           
        }
        // Marks the app as rated and persists it, so ShouldAskToRateUs returns false from then on.
        m_rateUsShown = true;
        PlayerPrefs.SetInt("RateShown", 1);
        PlayerPrefs.Save();
    }

    public void NeverAskToRateUsAgain()
    {
        m_neverShowRateUs = true;
        PlayerPrefs.SetInt("RateNeverShow", 1);
        PlayerPrefs.Save();
    }

    void OnEnable()
    {
        // Attaches the readiness handler whenever the component is enabled and removes it when it
        // is disabled.
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += OnPsdkReady;
    }

    void OnDisable()
    {
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= OnPsdkReady;
    }

    private void onPsdkResume(AppLifeCycleResumeState rs)
    {
        // Only a new session or an app restart relocks temporary locks, moves to a new lock
        // generation and schedules a session-start ad; AppIsReady is called on every resume.
        if (rs == AppLifeCycleResumeState.ALCRS_NEW_SESSION || rs == AppLifeCycleResumeState.ALCRS_RESTART_APP)
        {
            LockBank.GetInstance().RelockAllTempLocks();
            LockBank.GetInstance().IncreaseGeneration();

            m_showSessionStartAd = true;
        }

        PSDKMgr.Instance.AppIsReady();
    }

    private void OnPsdkReady()
    {
        // Set before the deferred call, so ShowBannerAds does not defer the request again.
        m_psdkReady = true;
        if (m_showBanner)
        {
            ShowBannerAds();
            m_showBanner = false;
        }
    }

    public void HideIOSStatusBar()
    {
    }
}


/// <summary>
/// Counts named events in the save game and tracks per-condition targets and listeners for those
/// events.
/// </summary>
public class StatService : Service
{
    #region StatCondition
    /// <summary>
    /// Counter that cycles toward a target. It starts at the persisted event total modulo the
    /// target, so target 3 with a total of 7 resumes at 1. A target of 0 throws
    /// DivideByZeroException.
    /// </summary>
    class StatCondition
    {
        private int m_target;
        private int m_count;

        public StatCondition(string in_conditionName, string in_eventName, int in_target)
        {
            ConditionName = in_conditionName;
            EventName = in_eventName;
            m_target = in_target;
            Game game = GlobalDirector.Service<GameService>().GetGame();
            m_count = game.GetPersistentInt(EventName) % m_target;
        }

        public string ConditionName
        {
            get;
            private set;
        }

        public string EventName
        {
            get;
            private set;
        }

        public event Action OnConditionMet;

        public bool IsMet()
        {
            // Stays true from the moment the target is reached until the next Increment or Reset.
            return m_count >= m_target;
        }

        public void Increment()
        {
            // With target 3, counts go 1, 2, 3 and fire at 3; the next call resets to 0, then
            // counts 1 without firing. Listeners fire once per full cycle.
            if (m_count >= m_target)
            {
                Reset();
            }

            m_count++;

            if (m_count >= m_target && OnConditionMet != null)
            {
                OnConditionMet();
            }
        }

        public void Reset()
        {
            m_count = 0;
        }
    }
    #endregion

    /// <summary>
    /// Conditions grouped by the event that drives them, in creation order.
    /// </summary>
    Dictionary<string, List<StatCondition>> EventConditions;
    /// <summary>
    /// Conditions by unique condition name.
    /// </summary>
    Dictionary<string, StatCondition> Conditions;
    /// <summary>
    /// One multicast delegate per event name; an entry can be left null after every listener is
    /// removed.
    /// </summary>
    Dictionary<string, Action> EventListeners;

    Game m_game;

    public override void OnCompleteInitialisation()
    {
        // Every public method uses these maps, so none can be called before initialisation.
        EventConditions = new Dictionary<string, List<StatCondition>>();
        Conditions = new Dictionary<string, StatCondition>();
        EventListeners = new Dictionary<string, Action>();
        m_game = GlobalDirector.Service<GameService>().GetGame();
    }

    public void HandleEvent(string in_eventName)
    {
        // The persisted total is raised, but not saved, before the conditions count. It uses the
        // same key that StatCondition reads its starting value from.
        int newCount = m_game.GetPersistentInt(in_eventName) + 1;
        m_game.SetPersistentInt(in_eventName, newCount);

        if (EventConditions.ContainsKey(in_eventName))
        {
            var relevantConditions = EventConditions[in_eventName];

            for (int i = 0; i < relevantConditions.Count; ++i)
            {
                relevantConditions[i].Increment();
            }
        }

        if (EventListeners.ContainsKey(in_eventName) && EventListeners[in_eventName] != null)
        {
            EventListeners[in_eventName]();
        }
    }

    // creates a condition and set the of its own event.
    public bool CreateCondition(string in_name, int in_target)
    {
        // Uses the condition name as its event name as well.
        return CreateCondition(in_name, in_name, in_target);
    }

    //creates a condition and set the event.
    public bool CreateCondition(string in_conditionName, string in_eventName, int in_target)
    {
        // Returns false for a duplicate condition name; otherwise it registers the new condition
        // under both its event and its name.
        if (Conditions.ContainsKey(in_conditionName))
        {
            return false;
        }

        StatCondition newCon = new StatCondition(in_conditionName, in_eventName, in_target);

        if (!EventConditions.ContainsKey(in_eventName))
        {
            var conditionList = new List<StatCondition>() { newCon };
            EventConditions.Add(in_eventName, conditionList);
        }
        else
        {
            foreach (var con in EventConditions[in_eventName])
            {
                if (con.ConditionName == in_conditionName)
                {
                    return false;
                }
            }
            EventConditions[in_eventName].Add(newCon);
        }

        Conditions.Add(in_conditionName, newCon);
        return true;
    }

    // adds a listener to the condition
    public bool AddConditionListener(string in_conditionName, Action in_listener)
    {
        if (Conditions.ContainsKey(in_conditionName))
        {
            // Returns false for an unknown condition name and attaches nothing.
            Conditions[in_conditionName].OnConditionMet += in_listener;
        }
        else
        {
            return false;
        }
        return true;
    }

    public bool RemoveConditionListener(string in_conditionName, Action in_listener)
    {
        if (Conditions.ContainsKey(in_conditionName))
        {
            Conditions[in_conditionName].OnConditionMet -= in_listener;
        }
        else
        {
            return false;
        }
        return true;
    }


    // adds a listener to an event
    public bool AddEventListener(string in_eventName, Action in_listener)
    {
        // Adds to an existing entry, or creates the entry for an unknown event name.
        if (EventListeners.ContainsKey(in_eventName))
        {
            // Adds to an existing entry or creates one for a new event name, so this always
            // returns true.
            EventListeners[in_eventName] += in_listener;
        }
        else
        {
            EventListeners.Add(in_eventName, in_listener);
        }
        return true;
    }

    public bool RemoveEventListener(string in_eventName, Action in_listener)
    {
        if (EventListeners.ContainsKey(in_eventName))
        {
            // Removing the last listener leaves a null entry, which HandleEvent checks before
            // invoking.
            EventListeners[in_eventName] -= in_listener;
        }
        else
        {
            return false;
        }
        return true;
    }

    public bool IsConditionMet(string in_conditionName)
    {
        if (Conditions.ContainsKey(in_conditionName))
        {
            // An unknown condition name counts as not met.
            return Conditions[in_conditionName].IsMet();
        }
        return false;
    }

    public void ResetCondition(string in_conditionName)
    {
        // Unlike the other lookups, an unknown name throws KeyNotFoundException here.
        Conditions[in_conditionName].Reset();
    }
}
