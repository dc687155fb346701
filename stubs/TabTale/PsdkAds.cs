// Stand-in for the TabTale publishing SDK (PSDK): interstitial, banner and rewarded ads, with no ad network behind them.
using System.Collections.Generic;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// Interstitial locations. No location is ready and Show answers 0 (not shown), unless a test
    /// sets TestLocationsReady; then Show answers 1 and the ad stays open until TestCloseAd.
    /// </summary>
    public class PsdkLocationManager : IPsdkLocationManagerService
    {
        /// <summary>
        /// Not part of the SDK (tests): when true, every location is ready to show.
        /// </summary>
        public static bool TestLocationsReady;

        private readonly List<string> m_reported = new List<string>();
        private string m_openLocation;

        /// <summary>
        /// Not part of the SDK (tests): every location passed to ReportLocation, in order.
        /// </summary>
        public IList<string> ReportedLocations
        {
            get { return m_reported; }
        }

        public bool Setup()
        {
            return true;
        }

        public bool IsLocationReady(string in_location)
        {
            return TestLocationsReady;
        }

        public long ReportLocation(string in_location)
        {
            m_reported.Add(in_location);
            return 0;
        }

        public long Show(string in_location)
        {
            if (!TestLocationsReady)
            {
                return 0;
            }
            m_openLocation = in_location;
            return 1;
        }

        /// <summary>
        /// Not part of the SDK (tests): the open ad is seen and closed: raises onShownEvent, then
        /// onClosedEvent. Does nothing when no ad is open.
        /// </summary>
        public static void TestCloseAd()
        {
            PsdkLocationManager manager = (PsdkLocationManager)PSDKMgr.Instance.GetLocationManagerService();
            string location = manager.m_openLocation;
            if (location == null)
            {
                return;
            }
            manager.m_openLocation = null;
            PsdkEventSystem.Instance.RaiseShown(location, 0);
            PsdkEventSystem.Instance.RaiseClosed(location, 0);
        }
    }

    /// <summary>
    /// Banners. The service is not active (there is no ad network), so it shows nothing, unless a
    /// test sets TestActive.
    /// </summary>
    public class PsdkBanners : IPsdkBanners
    {
        /// <summary>
        /// Not part of the SDK (tests): when true, the service is active and Show shows a banner.
        /// </summary>
        public static bool TestActive;

        /// <summary>
        /// Not part of the SDK (tests): whether a banner is showing.
        /// </summary>
        public bool IsShowing { get; private set; }

        public bool Setup()
        {
            return true;
        }

        public bool Show()
        {
            IsShowing = TestActive;
            return TestActive;
        }

        public void Hide()
        {
            IsShowing = false;
        }

        public bool IsActive()
        {
            return TestActive;
        }

        public float GetAdHeight()
        {
            return 0f;
        }
    }

    /// <summary>
    /// Rewarded videos. No ad is ready and ShowAd answers false, unless a test sets TestAdReady;
    /// then ShowAd raises onRewardedAdWillShowEvent and the ad stays open until TestFinishAd.
    /// </summary>
    public class PsdkRewardedAds : IPsdkRewardedAds
    {
        private static bool s_adReady;
        private static bool s_adOpen;

        /// <summary>
        /// Not part of the SDK (tests): whether an ad is ready. A change raises
        /// onRewardedAdIsReadyEvent or onRewardedAdIsNotReadyEvent.
        /// </summary>
        public static bool TestAdReady
        {
            get { return s_adReady; }
            set
            {
                if (s_adReady == value)
                {
                    return;
                }
                s_adReady = value;
                PsdkEventSystem.Instance.RaiseRewardedAdReadyChanged(value);
            }
        }

        public bool Setup()
        {
            return true;
        }

        public bool IsAdReady()
        {
            return s_adReady;
        }

        public bool ShowAd()
        {
            if (!s_adReady)
            {
                return false;
            }
            s_adOpen = true;
            PsdkEventSystem.Instance.RaiseRewardedAdWillShow();
            return true;
        }

        /// <summary>
        /// Not part of the SDK (tests): the open ad closes, with or without the reward earned:
        /// raises onRewardedAdDidClosedWithResultEvent. Does nothing when no ad is open.
        /// </summary>
        public static void TestFinishAd(bool in_shouldReward)
        {
            if (!s_adOpen)
            {
                return;
            }
            s_adOpen = false;
            PsdkEventSystem.Instance.RaiseRewardedAdClosed(in_shouldReward);
        }

        internal static void ResetForTests()
        {
            s_adReady = false;
            s_adOpen = false;
        }
    }
}
