// Stand-in for the TabTale publishing SDK (PSDK): the manager that starts the SDK and hands out its services.
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// The SDK's entry point. The stand-in starts at once: Setup answers true and AppIsReady raises
    /// onPsdkReady. Its services answer as a device with no ad network and no store would: no ad
    /// ready, purchases fail, shares open nothing, and analytics calls are only recorded.
    /// </summary>
    public class PSDKMgr
    {
        private static PSDKMgr s_instance;

        private readonly PsdkAnalytics m_analytics = new PsdkAnalytics();
        private readonly PsdkBilling m_billing = new PsdkBilling();
        private readonly PsdkLocationManager m_locationManager = new PsdkLocationManager();
        private readonly PsdkBanners m_banners = new PsdkBanners();
        private readonly PsdkRewardedAds m_rewardedAds = new PsdkRewardedAds();
        private readonly PsdkCrashTool m_crashTool = new PsdkCrashTool();
        private readonly PsdkShare m_share = new PsdkShare();
        private readonly PsdkAudience m_audience = new PsdkAudience();
        private readonly UnityEditorPsdkAppLifeCycleManager m_lifeCycleManager = new UnityEditorPsdkAppLifeCycleManager();
        private string m_language;
        private bool m_isSetup;

        public static PSDKMgr Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PSDKMgr();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// The app's package name, as the store knows it.
        /// </summary>
        public string BundleIdentifier
        {
            get { return Application.identifier; }
        }

        /// <summary>
        /// Not part of the SDK: the language last passed to SetLanguage (for tests).
        /// </summary>
        public string Language
        {
            get { return m_language; }
        }

        /// <summary>
        /// Not part of the SDK: whether Setup has been called (for tests).
        /// </summary>
        public bool IsSetup
        {
            get { return m_isSetup; }
        }

        public bool Setup()
        {
            m_isSetup = true;
            return true;
        }

        public void SetLanguage(string in_language)
        {
            m_language = in_language;
        }

        /// <summary>
        /// The game reports it is ready; the SDK answers that it has started.
        /// </summary>
        public void AppIsReady()
        {
            PsdkEventSystem.Instance.RaisePsdkReady();
        }

        /// <summary>
        /// The SDK has nothing of its own open, so it never takes the back press.
        /// </summary>
        public bool OnBackPressed()
        {
            return false;
        }

        public IPsdkAnalytics GetAnalyticsService()
        {
            return m_analytics;
        }

        public IPsdkBilling GetBilling()
        {
            return m_billing;
        }

        public IPsdkLocationManagerService GetLocationManagerService()
        {
            return m_locationManager;
        }

        public IPsdkBanners GetBannersService()
        {
            return m_banners;
        }

        public IPsdkRewardedAds GetRewardedAdsService()
        {
            return m_rewardedAds;
        }

        public IPsdkCrashTool GetCrashMonitoringToolService()
        {
            return m_crashTool;
        }

        public IPsdkShare GetShare()
        {
            return m_share;
        }

        public IPsdkAudience GetAudience()
        {
            return m_audience;
        }

        public IPsdkAppLifeCycleManager GetAppLifecycleManager()
        {
            return m_lifeCycleManager;
        }

        /// <summary>
        /// Not part of the SDK (tests): raises onResumeEvent as the life cycle manager would when
        /// the app comes back.
        /// </summary>
        public static void TestResume(AppLifeCycleResumeState in_state)
        {
            PsdkEventSystem.Instance.RaiseResume(in_state);
        }

        /// <summary>
        /// Not part of the SDK (tests): drops the manager, its services, every event subscriber
        /// and every test setting, so the next use starts afresh.
        /// </summary>
        public static void TestReset()
        {
            s_instance = null;
            PsdkSingleton<PsdkEventSystem>.ResetInstance();
            PsdkBilling.ResetForTests();
            PsdkRewardedAds.ResetForTests();
            PsdkLocationManager.TestLocationsReady = false;
            PsdkBanners.TestActive = false;
        }
    }
}
