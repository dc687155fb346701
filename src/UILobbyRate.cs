/*
 * A lobby rating panel whose SetDontAskTickBox shows or hides the don't-ask tick.
 */
using UnityEngine;

public class UILobbyRate : UILobbyPanel
{
	private const string k_name = "UILobbyRate";

	[SerializeField]
	private Transform m_dontAskTick;

	public void SetDontAskTickBox(bool in_set)
	{
		m_dontAskTick.gameObject.SetActive(in_set);
	}
}
