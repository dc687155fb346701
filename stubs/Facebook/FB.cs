// Stand-in for the Facebook SDK for Unity (Facebook.Unity): start, sign-in and Graph API posts, with no Facebook behind it.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool in_isUnityShown);

    public delegate void FacebookDelegate<T>(T in_result) where T : IResult;

    /// <summary>
    /// Graph API request methods.
    /// </summary>
    public enum HttpMethod
    {
        POST
    }

    /// <summary>
    /// The answer to a Facebook call.
    /// </summary>
    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    /// <summary>
    /// The answer to a sign-in.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    /// <summary>
    /// The answer to a Graph API call.
    /// </summary>
    public interface IGraphResult : IResult
    {
    }

    /// <summary>
    /// The signed-in user's token and the permissions granted with it.
    /// </summary>
    public class AccessToken
    {
        private readonly List<string> m_permissions;

        internal AccessToken(IEnumerable<string> in_permissions)
        {
            m_permissions = new List<string>(in_permissions);
        }

        /// <summary>
        /// The token of the signed-in user; null when nobody is signed in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public IEnumerable<string> Permissions
        {
            get { return m_permissions; }
        }
    }

    /// <summary>
    /// The SDK's calls. Init answers at once and the SDK is then initialised. Nobody is signed in:
    /// with no Facebook to reach, a sign-in answers an error, unless a test sets TestLoginAccepted;
    /// then it signs in with the permissions asked for. Graph API posts answer an error when nobody is signed in and success
    /// when someone is; nothing is sent anywhere.
    /// </summary>
    public static class FB
    {
        private const string k_notLoggedInError = "Not signed in to Facebook.";

        /// <summary>
        /// Not part of the SDK (tests): when true, a sign-in succeeds and grants the permissions
        /// asked for.
        /// </summary>
        public static bool TestLoginAccepted;

        private static readonly List<string> s_graphQueries = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Not part of the SDK (tests): the queries of the Graph API calls made, in order.
        /// </summary>
        public static IList<string> TestGraphQueries
        {
            get { return s_graphQueries; }
        }

        public static void Init(InitDelegate in_onInitComplete = null, HideUnityDelegate in_onHideUnity = null, string in_authResponse = null)
        {
            IsInitialized = true;
            if (in_onInitComplete != null)
            {
                in_onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> in_permissions = null, FacebookDelegate<ILoginResult> in_callback = null)
        {
            Result answer;
            if (TestLoginAccepted)
            {
                AccessToken.CurrentAccessToken = new AccessToken(in_permissions ?? new List<string>());
                answer = new Result(false, null);
            }
            else
            {
                answer = new Result(false, k_notLoggedInError);
            }
            if (in_callback != null)
            {
                in_callback(answer);
            }
        }

        public static void API(string in_query, HttpMethod in_method, FacebookDelegate<IGraphResult> in_callback, WWWForm in_formData)
        {
            s_graphQueries.Add(in_query);
            Result answer = IsLoggedIn ? new Result(false, null) : new Result(false, k_notLoggedInError);
            if (in_callback != null)
            {
                in_callback(answer);
            }
        }

        /// <summary>
        /// Not part of the SDK (tests): not initialised, nobody signed in, sign-ins refused.
        /// </summary>
        public static void TestReset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            TestLoginAccepted = false;
            s_graphQueries.Clear();
        }

        /// <summary>
        /// The answer the stand-in hands to callbacks.
        /// </summary>
        private sealed class Result : ILoginResult, IGraphResult
        {
            public Result(bool in_cancelled, string in_error)
            {
                Cancelled = in_cancelled;
                Error = in_error;
            }

            public bool Cancelled { get; private set; }

            public string Error { get; private set; }
        }
    }
}
