/*
 * Looks up per-channel limits, volumes and mute lists for the audio channel enum. It indexes
 * arrays by each channel's integer value.
 */
using System.Collections.Generic;

public static class ExtendedAudioChannels
{
  private static readonly int[] k_channelLimits = { 5, 2, 5, 5, 0 }; // Assumes that the enum AudioChannels has five entries
  private static readonly float[] k_channelVolumes = { 1, 0.4f, 0.9f, 1, 0 }; // Assumes that the enum AudioChannels has five entries

  private static readonly Dictionary<AudioMuteMode, List<AudioChannels>> k_muteMap
    = new Dictionary<AudioMuteMode, List<AudioChannels>>
      {
        {
          AudioMuteMode.UNMUTED, new List<AudioChannels>()
        },
        {
          AudioMuteMode.MUTED, new List<AudioChannels> { AudioChannels.TOTAL }
        }
      };

  /// <summary>
  /// Uses the enum's integer value as an index, so the arrays must follow the enum's order.
  /// </summary>
  public static int GetLimit( this AudioChannels in_channel ) { return k_channelLimits[ (int)in_channel ]; }
  public static float GetVolume( this AudioChannels in_channel ) { return k_channelVolumes[ (int)in_channel ]; }
  /// <summary>
  /// Muting lists only the TOTAL channel, and unmuting lists none. Any mode not in the map gives
  /// null, so callers should check for it.
  /// </summary>
  public static List<AudioChannels> GetAudioChannelsToMute( AudioMuteMode in_muteMode )
  {
    List<AudioChannels> channels = null;
    k_muteMap.TryGetValue( in_muteMode, out channels );
    return channels;
  }
}
