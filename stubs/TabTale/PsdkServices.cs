// Stand-in for the TabTale publishing SDK (PSDK): analytics, crash breadcrumbs, share, audience, life cycle and the Android service manager.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// Analytics: every call is only recorded, as one line each, in Events.
    /// </summary>
    public class PsdkAnalytics : IPsdkAnalytics
    {
        private readonly List<string> m_events = new List<string>();

        /// <summary>
        /// Not part of the SDK (tests): "LogEvent name", "EndLogEvent name" and
        /// "ReportPurchase productId" lines, in call order.
        /// </summary>
        public IList<string> Events
        {
            get { return m_events; }
        }

        public void LogEvent(long in_eventType, string in_eventName, IDictionary<string, object> in_eventParams, bool in_timed)
        {
            m_events.Add("LogEvent " + in_eventName);
        }

        public void EndLogEvent(string in_eventName, IDictionary<string, object> in_eventParams)
        {
            m_events.Add("EndLogEvent " + in_eventName);
        }

        public void ReportPurchase(string in_price, string in_currency, string in_productId)
        {
            m_events.Add("ReportPurchase " + in_productId);
        }
    }

    /// <summary>
    /// Crash breadcrumbs: kept in a list.
    /// </summary>
    public class PsdkCrashTool : IPsdkCrashTool
    {
        private readonly List<string> m_breadCrumbs = new List<string>();

        /// <summary>
        /// Not part of the SDK (tests): the breadcrumbs added, in order.
        /// </summary>
        public IList<string> BreadCrumbs
        {
            get { return m_breadCrumbs; }
        }

        public void AddBreadCrumb(string in_crumb)
        {
            m_breadCrumbs.Add(in_crumb);
        }
    }

    /// <summary>
    /// Share: opens nothing; the paths passed are printed and kept.
    /// </summary>
    public class PsdkShare : IPsdkShare
    {
        private readonly List<string> m_shared = new List<string>();

        /// <summary>
        /// Not part of the SDK (tests): the paths passed to ShareImage and ShareVideo, in order.
        /// </summary>
        public IList<string> SharedPaths
        {
            get { return m_shared; }
        }

        public void ShareImage(string in_imagePath)
        {
            Debug.Log("Share image " + in_imagePath);
            m_shared.Add(in_imagePath);
        }

        public void ShareVideo(string in_videoPath)
        {
            Debug.Log("Share video " + in_videoPath);
            m_shared.Add(in_videoPath);
        }
    }

    /// <summary>
    /// Audience: keeps the birth year it is given.
    /// </summary>
    public class PsdkAudience : IPsdkAudience
    {
        /// <summary>
        /// Not part of the SDK (tests): the last birth year set, 0 before any.
        /// </summary>
        public int BirthYear { get; private set; }

        public void SetBirthYear(int in_birthYear)
        {
            BirthYear = in_birthYear;
        }
    }

    /// <summary>
    /// The life cycle manager of a run with no device behind it: keeps its timing values and
    /// whether the splash is done.
    /// </summary>
    public class UnityEditorPsdkAppLifeCycleManager : IPsdkAppLifeCycleManager
    {
        private readonly int[] m_configParams = new int[3];

        /// <summary>
        /// Not part of the SDK (tests): the three values last passed to SetConfigParams.
        /// </summary>
        public int[] ConfigParams
        {
            get { return (int[])m_configParams.Clone(); }
        }

        /// <summary>
        /// Not part of the SDK (tests): whether SplashIsDone has been called.
        /// </summary>
        public bool IsSplashDone { get; private set; }

        public IPsdkAppLifeCycleManager GetImplementation()
        {
            return this;
        }

        public void SetConfigParams(int in_value1, int in_value2, int in_value3)
        {
            m_configParams[0] = in_value1;
            m_configParams[1] = in_value2;
            m_configParams[2] = in_value3;
        }

        public void SplashIsDone()
        {
            IsSplashDone = true;
        }
    }

    /// <summary>
    /// The Android service manager: the Java class its services register with.
    /// </summary>
    public class AndroidPsdkServiceMgr : IPsdkServiceManager
    {
        // The stand-in's own choice of class name: nothing here reads it.
        private const string k_javaClassName = "com.tabtale.publishingsdk.unity.UnityServiceManager";
        private AndroidJavaClass m_javaClass;

        public AndroidJavaClass JavaClass
        {
            get
            {
                if (m_javaClass == null)
                {
                    m_javaClass = new AndroidJavaClass(k_javaClassName);
                }
                return m_javaClass;
            }
        }

        public IPsdkServiceManager GetImplementation()
        {
            return this;
        }

        public IPsdkAppLifeCycleManager GetAppLifecycleManager()
        {
            return PSDKMgr.Instance.GetAppLifecycleManager();
        }
    }
}
