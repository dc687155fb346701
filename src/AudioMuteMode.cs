using UnityEngine;
/// <summary>
/// Handling multiple audio modes.
/// </summary>
public enum AudioMuteMode
{
    /// <summary>
    /// TOTAL must stay last; it counts the modes.
    /// </summary>
    UNMUTED = 0,
    MUTED,
    TOTAL
}
