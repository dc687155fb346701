/*
 * Links a Toggle to the shared interaction base: FindComponents sends value changes to OnPress,
 * which relays to the base, and interactability follows ShouldInteract.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UIToggleInteractionController : UIInteractionController
{
	private Toggle m_toggle;

	public UIToggleInteractionController() { }

	public override void FindComponents()
	{
		m_toggle = GetComponent<Toggle>();
		m_toggle.onValueChanged.AddListener(OnPress);
		UpdateUIInteractability();
	}

	public override void UpdateUIInteractability()
	{
		if (m_toggle)
		{
			m_toggle.interactable = ShouldInteract();
		}
	}

	public void OnPress(bool value)
	{
		RelayInteractionToBase();
	}
}
