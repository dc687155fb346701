// Stand-in for the Google Play Games plugin (GooglePlayGames): the types src/GooglePlayGames names but does not declare.
namespace GooglePlayGames
{
    /// <summary>
    /// The sign-in token client (named only).
    /// </summary>
    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.OurUtils
{
    /// <summary>
    /// Placeholder: src/ imports this namespace but uses none of its types.
    /// </summary>
    public static class NamespacePlaceholder
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Status codes of Play services calls (named only).
    /// </summary>
    public enum CommonStatusCodes
    {
    }

    /// <summary>
    /// Status of a Play Games request (named only).
    /// </summary>
    public enum ResponseStatus
    {
    }

    /// <summary>
    /// A player's statistics (named only).
    /// </summary>
    public class PlayerStats
    {
    }

    /// <summary>
    /// The client's settings (named only).
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// A Play Games event (named only).
    /// </summary>
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A multiplayer invitation (named only).
    /// </summary>
    public class Invitation
    {
    }

    /// <summary>
    /// A turn-based match (named only).
    /// </summary>
    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// A discovered nearby endpoint (named only).
    /// </summary>
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>
    /// The native platform configuration (named only).
    /// </summary>
    public class PlatformConfiguration
    {
    }
}
