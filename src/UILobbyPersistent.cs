/*
 * Keeps a handle to the lobby's Store_Button on initialization so SetStoreButtonEnabled can show
 * or hide it.
 */
using UnityEngine;

public class UILobbyPersistent : UIBase
{
	private const string k_name = "UILobbyPersistent";

	private GameObject m_storeButton;

	public override void StartInitializationState()
	{
		m_UIContainer = base.gameObject.transform.Find("UI").gameObject;
		m_storeButton = m_UIContainer.transform.Find("Store_Button").gameObject;
	}

	public void SetStoreButtonEnabled(bool in_enabled)
	{
		m_storeButton.SetActive(in_enabled);
	}
}
