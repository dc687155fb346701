// Stand-in for the TabTale publishing SDK (PSDK): the event singleton the game subscribes to.
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// How the app came back to the foreground, as the SDK's life cycle manager reports it.
    /// </summary>
    public enum AppLifeCycleResumeState
    {
        ALCRS_NEW_SESSION,
        ALCRS_RESTART_APP
    }

    /// <summary>
    /// One shared instance per type, made on first use.
    /// </summary>
    public class PsdkSingleton<T> where T : PsdkSingleton<T>, new()
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new T();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Drops the shared instance (and with it every subscriber); the next use makes a new one.
        /// </summary>
        internal static void ResetInstance()
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// The SDK's events. Only the stand-in's own services raise them, when the game's calls give
    /// cause: the ready event on AppIsReady, billing answers, and ad answers a test has set up.
    /// </summary>
    public class PsdkEventSystem : PsdkSingleton<PsdkEventSystem>
    {
        // Start and life cycle.
        public event Action onPsdkReady;
        public event Action<AppLifeCycleResumeState> onResumeEvent;
        public event Action onSplashAdded;
        public event Action onSplashRemoved;
        public event Action onConfigurationLoadedEvent;
        public event Action<bool> pauseGameMusicEvent;
        public event Action<bool> onBlockTouches;
        public event Action<AudioClip> onPlaySoundEvent;

        // Location (interstitial) ads.
        public event Action<string, long> onLocationLoadedEvent;
        public event Action<string, string> onLocationFailedEvent;
        public event Action<string, long> onShownEvent;
        public event Action<string, long> onClosedEvent;

        // Banners.
        public event Action onBannerConfigurationUpdateEvent;
        public event Action onBannerShownEvent;
        public event Action onBannerHiddenEvent;
        public event Action onBannerFailedEvent;
        public event Action onBannerCloseEvent;
        public event Action onBannerWillDisplayEvent;

        // Rewarded ads.
        public event Action onRewardedAdWillShowEvent;
        public event Action<bool> onRewardedAdDidClosedWithResultEvent;
        public event Action onRewardedAdIsNotReadyEvent;
        public event Action onRewardedAdIsReadyEvent;

        // Billing.
        public event Action<TabTale.BillerErrors> onBillingInit;
        public event Action<PurchaseIAPResult> onBillingPurchased;
        public event Action<bool> onBillingPurchaseRestored;

        internal void RaisePsdkReady()
        {
            onPsdkReady?.Invoke();
        }

        internal void RaiseResume(AppLifeCycleResumeState in_state)
        {
            onResumeEvent?.Invoke(in_state);
        }

        internal void RaiseShown(string in_location, long in_attributes)
        {
            onShownEvent?.Invoke(in_location, in_attributes);
        }

        internal void RaiseClosed(string in_location, long in_attributes)
        {
            onClosedEvent?.Invoke(in_location, in_attributes);
        }

        internal void RaiseRewardedAdWillShow()
        {
            onRewardedAdWillShowEvent?.Invoke();
        }

        internal void RaiseRewardedAdClosed(bool in_shouldReward)
        {
            onRewardedAdDidClosedWithResultEvent?.Invoke(in_shouldReward);
        }

        internal void RaiseRewardedAdReadyChanged(bool in_ready)
        {
            if (in_ready)
            {
                onRewardedAdIsReadyEvent?.Invoke();
            }
            else
            {
                onRewardedAdIsNotReadyEvent?.Invoke();
            }
        }

        internal void RaiseBillingInit(TabTale.BillerErrors in_error)
        {
            onBillingInit?.Invoke(in_error);
        }

        internal void RaiseBillingPurchased(PurchaseIAPResult in_result)
        {
            onBillingPurchased?.Invoke(in_result);
        }

        internal void RaiseBillingPurchaseRestored(bool in_result)
        {
            onBillingPurchaseRestored?.Invoke(in_result);
        }
    }
}
