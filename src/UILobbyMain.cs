/*
 * Binds the lobby main screen to its child UI container on initialization.
 */
using UnityEngine;

public class UILobbyMain : UIBase
{
	private const string k_name = "UILobbyMain";

	public override void StartInitializationState()
	{
		m_UIContainer = base.gameObject.transform.Find("UI").gameObject;
	}
}
