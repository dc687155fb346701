/*
 * Cycles the audio mute mode one step and applies it, then records whether the new mode is MUTED
 * as a persistent game flag and saves the game.
 */
using LordeRix;
using UnityEngine;

public class FAAudioMuteToggle : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState in_state)
	{
		return FAAudioMuteToggleStatic.Execute(in_state);
	}
}

public static class FAAudioMuteToggleStatic
{
	public static FlowActionResult Execute(FlowState in_state)
	{
		if (in_state == null)
		{
			return FlowActionResult.NOT_EXECUTED;
		}
		AudioService audioService = GlobalDirector.Service<AudioService>();
		GameService gameService = GlobalDirector.Service<GameService>();
		AudioMuteMode audioMuteMode = audioService.MuteMode;
		// Steps to the next enum value. Landing on TOTAL wraps back to UNMUTED, so TOTAL is never
		// applied.
		audioMuteMode = (AudioMuteMode)(audioMuteMode + 1);
		if (audioMuteMode == AudioMuteMode.TOTAL)
		{
			audioMuteMode = AudioMuteMode.UNMUTED;
		}
		audioService.SetMuteMode(audioMuteMode);
		// The flag is true only for MUTED; every other mode stores false.
		gameService.GetGame().SetPersistentFlag("preference_audio_mute", audioMuteMode == AudioMuteMode.MUTED);
		gameService.SaveGame();
		return FlowActionResult.EXECUTED;
	}
}
