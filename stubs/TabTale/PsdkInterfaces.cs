// Stand-in for the TabTale publishing SDK (PSDK): the service interfaces the game calls or implements.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// Analytics events and purchase reports.
    /// </summary>
    public interface IPsdkAnalytics
    {
        void LogEvent(long in_eventType, string in_eventName, IDictionary<string, object> in_eventParams, bool in_timed);
        void EndLogEvent(string in_eventName, IDictionary<string, object> in_eventParams);
        void ReportPurchase(string in_price, string in_currency, string in_productId);
    }

    /// <summary>
    /// In-app billing: start, prices, purchase and restore. Answers come through PsdkEventSystem.
    /// </summary>
    public interface IPsdkBilling
    {
        void InitBilling();
        string GetLocalizedPriceString(string in_itemId);
        decimal GetPriceInLocalCurrency(string in_itemId);
        string GetISOCurrencySymbol(string in_itemId);
        void PurchaseItem(string in_itemId);
        void RestorePurchases();
    }

    /// <summary>
    /// Interstitial ads placed at named locations.
    /// </summary>
    public interface IPsdkLocationManagerService
    {
        bool Setup();
        bool IsLocationReady(string in_location);
        long ReportLocation(string in_location);
        long Show(string in_location);
    }

    /// <summary>
    /// Banner ads.
    /// </summary>
    public interface IPsdkBanners
    {
        bool Setup();
        bool Show();
        void Hide();
        bool IsActive();
        float GetAdHeight();
    }

    /// <summary>
    /// Rewarded video ads.
    /// </summary>
    public interface IPsdkRewardedAds
    {
        bool Setup();
        bool IsAdReady();
        bool ShowAd();
    }

    /// <summary>
    /// Crash reporting breadcrumbs.
    /// </summary>
    public interface IPsdkCrashTool
    {
        void AddBreadCrumb(string in_crumb);
    }

    /// <summary>
    /// The system share sheet.
    /// </summary>
    public interface IPsdkShare
    {
        void ShareImage(string in_imagePath);
        void ShareVideo(string in_videoPath);
    }

    /// <summary>
    /// Audience (age) settings.
    /// </summary>
    public interface IPsdkAudience
    {
        void SetBirthYear(int in_birthYear);
    }

    /// <summary>
    /// Session timing of the app's life cycle (three timing values, in seconds).
    /// </summary>
    public interface IPsdkAppLifeCycleManager
    {
        IPsdkAppLifeCycleManager GetImplementation();
        void SetConfigParams(int in_value1, int in_value2, int in_value3);
    }

    /// <summary>
    /// The platform's service manager, which the splash services are built on.
    /// </summary>
    public interface IPsdkServiceManager
    {
        IPsdkServiceManager GetImplementation();
        IPsdkAppLifeCycleManager GetAppLifecycleManager();
    }

    /// <summary>
    /// Splash screen service (implemented by the game's PSDK splash classes).
    /// </summary>
    public interface IPsdkSplash
    {
        bool SetupSplash();
        IPsdkSplash GetImplementation();
        void psdkStartedEvent();
    }

    /// <summary>
    /// A service with a Java side on Android (implemented by the game's Android splash class).
    /// </summary>
    public interface IPsdkAndroidService
    {
        AndroidJavaObject GetUnityJavaObject();
        void psdkStartedEvent();
    }
}
