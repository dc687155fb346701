namespace Com.Google.Android.Gms.Games.Stats {


    /**
     * Stats result object defined by statsV2 interface design.
    * It provides access to a set of stats per player.
    * Stats could include three time periods: day, week and total life.
     */

    using Com.Google.Android.Gms.Common.Api;

    /// <summary>
    /// The status comes from Result and says whether the load succeeded. Read it before relying on
    /// getPlayerStats.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Result {
        // Return PlayerStats object
        PlayerStats getPlayerStats();
    }  // Stats.LoadPlayerStatsResult
}  // namespace
