/*
 * String IDs and prefixes for audio, plus a helper that builds bank resource paths.
 */
using UnityEngine;

public static class AudioUtils
{
  public const string k_persistentFlagMuteID = "preference_audio_mute";

  public const string k_toolSelectedSfxIdPrefix = "SFX_Tool_Select_";
  public const string k_toolUseSfxIdPrefix = "SFX_Tool_Use_";
  public const string k_mainMenuMusicId = "Music_MainTheme";
  public const string k_salonMusicId = "Music_SalonTheme";
  public const string k_eventMusicId = "Music_EventTheme";

  public static string BuildAudioBankPath(string in_identifier)
  {
    // For example, "Music" gives "Audio/Banks/AudioBank_Music".
    return string.Format("{0}{1}_{2}", "Audio/Banks/", "AudioBank", in_identifier);
  }
}
