/*
 * Sets the AudioOff toggle to match the current mute mode when the panel initializes.
 */
using LordeRix;
using UnityEngine;

public class UILobbyInformation : UILobbyPanel
{
	private const string k_name = "UILobbyInformation";

	public override void StartInitializationState()
	{
		// Runs first because the base class sets m_UIContainer, which the search below needs.
		base.StartInitializationState();
		GameObject audioOffObject = GameObjectUtils.FindChildByName(m_UIContainer, "AudioOff");
		UnityEngine.UI.Toggle audioOffToggle = audioOffObject.GetComponent<UnityEngine.UI.Toggle>();
		audioOffToggle.isOn = (GlobalDirector.Service<AudioService>().MuteMode == AudioMuteMode.MUTED);
	}
}
