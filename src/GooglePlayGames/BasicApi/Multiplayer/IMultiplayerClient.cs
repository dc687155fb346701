namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// a delegate for allowing the application to display available
    /// turn based matches.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
