namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Events;
    using GooglePlayGames.BasicApi.Multiplayer;
    using GooglePlayGames.Native.PInvoke;
    using UnityEngine;

    /// <summary>
    /// Client that communicates with the Android games API.
    /// </summary>
    internal interface IClientImpl {

        /// <summary>
        /// Gets the player stats.
        /// </summary>
        /// <param name="callback">Callback.</param>
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        /// <summary>
        /// Gravity's numbers are the android.view.Gravity values, for example TOP = 48.
        /// </summary>
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
        PlatformConfiguration CreatePlatformConfiguration(
            PlayGamesClientConfiguration clientConfig);
        TokenClient CreateTokenClient(bool reset);
    }

    /// <summary>
    /// Progress is a double. The callback gets a bool for the outcome.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
