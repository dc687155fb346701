namespace Com.Google.Android.Gms.Games.Stats {

    using Com.Google.Android.Gms.Common.Api;

    /**
     * The <code>Stats</code> interface provides the entry point for player stats services.
     *
     */
    public interface Stats {

        /**
         * Load a set of stats for the local player.
         * @param googleApiClient {GoogleApiClient} the Google API client
         * @param forceReload {bool} when true, the data will be forcibly loaded, otherwise it will only be
         * loaded when it's stale (at the discretion of the service).
         *
        * Returns with a {{Stats} used to retrieve the {{PlayerStats} via
        * {{Stats#loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient,boolean)}
        */
        PendingResult<Stats_LoadPlayerStatsResultObject>loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1,
            bool arg_bool_2) ;

    }  // Stats
}  // namespace
