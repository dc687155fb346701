/*
 * Binds the lobby start screen to its UI child; DisableGoButton hides the GoButton and its
 * ParticleSystem by name under that container.
 */
using LordeRix;
using UnityEngine;

public class UILobbyStart : UIBase
{
	private const string k_name = "UILobbyStart";

	public override void StartInitializationState()
	{
		m_UIContainer = base.gameObject.transform.Find("UI").gameObject;
	}

	public void DisableGoButton()
	{
		GameObjectUtils.FindChildByName(m_UIContainer, "GoButton").SetActive(value: false);
		GameObjectUtils.FindChildByName(m_UIContainer, "ParticleSystem").SetActive(value: false);
	}
}
