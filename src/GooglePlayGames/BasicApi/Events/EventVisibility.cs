namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Event visibility.
    /// </summary>
    /// <remarks>
    /// If event is not showns, it is not returned by the FetchAllEvents/FetchEvent methods.
    /// </remarks>
    public enum EventVisibility
    {
        /// <summary>Event not shown.</summary>
        Hidden = 1, /* Placed as such because they don't match up with enumeration on Java side */

        /// <summary>Event shown.</summary>
        Revealed = 2
    };
}
