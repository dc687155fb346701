namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.OurUtils;

    /// <summary>
    /// Gravity enum for achievement popups.
    /// </summary>
    /// <remarks>
    /// Derived from android.view.Gravity.  Used by Play Games to place
    /// achievement popups.  Will likely be replaced by an internal
    /// enum inside the Play Games Unity Plugin.
    /// </remarks>
    public enum Gravity {

        /// <summary> The top. </summary>
        TOP = 48,

        /// <summary> The bottom. </summary>
        BOTTOM = 80,

        /// <summary> The left. </summary>
        LEFT = 3,

        /// <summary> The right. </summary>
        RIGHT = 5,

        /// <summary> The center horizontal. </summary>
        CENTER_HORIZONTAL = 1
    }

    /// <summary>
    /// Play Games leaderboard collection.
    /// </summary>
    /// <remarks>
    /// Leaderboard collections correspond to the users who will contribute
    /// to a leaderboard (use LeaderboardCollection.Public for publicly viewable
    /// leaderboards and LeaderboardCollection.Social for leaderboards that are
    /// only viewable by friends of the local user).
    /// </remarks>
    public enum LeaderboardCollection
    {
        /// <summary> The collection including all data .</summary>
        Public = 1, /* Placed as such because they don't match up with enumeration on Java side */

        /// <summary> The collection including limited to the current user's friends.</summary>
        Social = 2
    };

    /// <summary>
    /// Play Games leaderboard start position.
    /// </summary>
    /// <remarks>
    /// In conjunction with the results count, leaderboard StartPosition values control
    /// whether Google Play games will display the local player's score, or the highest
    /// scores on the specified leaderboard.
    ///
    /// Wherever possible, please use StartPosition.PlayerCentered so that the local player's
    /// score can be shown to them.
    /// </remarks>
    public enum LeaderboardStart {

        /// <summary> The top scores.</summary>
        TopScores = 1,  /* Placed as such because they don't match up with enumeration on Java side */

        /// <summary> The player centered.</summary>
        PlayerCentered = 2
    };

    /// <summary>
    /// Play Games leaderboard time span.
    /// </summary>
    /// <remarks>
    /// Used to specify the time window for which the caller wants scores from a leaderboard.
    /// </remarks>
    public enum LeaderboardTimeSpan
    {
        /// <summary> The daily span.</summary>
        Daily = 1,

        /// <summary> The weekly span.</summary>
        Weekly = 2,

        /// <summary> The AllTime span.</summary>
        AllTime = 3,
    };

    /// <summary>
    /// Video capture mode.
    /// </summary>
    /// <remarks>
    /// Video capture mode indicates how captured video is to be stored. 
    /// </remarks>
    public enum VideoCaptureMode
    {
        /// <summary>Unknown</summary>
        Unknown = -1,
        /// <summary>Video is captured to a file.</summary>
        File = 0,
        /// <summary>Video is captured via stream for immediate upload.</summary>
        Stream = 1
    };

    /// <summary>
    /// Video quality level.
    /// </summary>
    /// <remarks>
    /// Other quality levels than Unknown are based on height of the screen, even in
    /// portrait mode.
    /// </remarks>
    public enum VideoQualityLevel
    {
        /// <summary>Unknown</summary>
        Unknown = -1,
        /// <summary>Standard definition.</summary>
        SD = 0,
        /// <summary>High definition.</summary>
        HD = 1,
        /// <summary>Extra High definition.</summary>
        XHD = 2,
        /// <summary>Full High definition.</summary>
        FullHD = 3
    };

    /// <summary>
    /// Inside namespace GooglePlayGames.BasicApi, Multiplayer.Invitation resolves to
    /// GooglePlayGames.BasicApi.Multiplayer.Invitation through the enclosing namespace, even though
    /// this file imports only GooglePlayGames.OurUtils. Moving the delegate to another namespace
    /// would break that lookup.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation,
        bool shouldAutoAccept);

    /// <summary>
    /// Video overlay state.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>Unknown</summary>
        Unknown = -1,
        /// <summary>Overlay shown.</summary>
        Shown = 1,
        /// <summary>Overlay video recording started.</summary>
        Started = 2,
        /// <summary>Overlay video recording stopped.</summary>
        Stopped = 3,
        /// <summary>Overlay dismissed.</summary>
        Dismissed = 4
    };

    /// <summary>
    /// Data source for load APIs.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Specifies to load from cache, if available, falling back to network.
        /// Using Cached data source should  return result in faster time since no network call is made.
        /// Since caching is done on platform level, availability of cached data depends on platform implementation and is not guaranteed
        ///  </summary>
        ReadCacheOrNetwork = 0,
        /// <summary>
        /// Specifies to load from network only. Times out when the device is not connected to the internet
        /// </summary>
        ReadNetworkOnly = 1    
    };
}
