using UnityEngine;
/// <summary>
/// Handling multiple audio channels.
/// </summary>
public enum AudioChannels
{
    /// <summary>
    /// Values index channels; TOTAL must stay last as the count.
    /// </summary>
    UI = 0,
    MUSIC,
    SFX,
    AMBIENT,
    TOTAL
}
