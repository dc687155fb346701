// Stand-in for Google Play services (Com.Google.Android.Gms): the types src/Com names but does not declare.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// The status of an API call (named only).
    /// </summary>
    public class Status
    {
    }

    /// <summary>
    /// The Play services client (named only).
    /// </summary>
    public class GoogleApiClient
    {
    }

    /// <summary>
    /// A result still to come (named only).
    /// </summary>
    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// A player's statistics (named only).
    /// </summary>
    public interface PlayerStats
    {
    }

    /// <summary>
    /// The result object of a player stats load (named only).
    /// </summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
