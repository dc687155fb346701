/*
 * Two-choice dialog whose title and body come from localisation keys with injected values, using
 * the animated base for showing and hiding.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIYesNoDialog : UIBMonoAnimated
{
    [SerializeField]
    private TextLocalisationMono m_titleText;

	[SerializeField]
	private TextLocalisationMono m_bodyText;

    private const string k_name = "UIYesNoDialog";
    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public override void StartDismissedState()
    {
		// The container is hidden before the base handles the dismissed state.
		m_UIContainer.SetActive(false);

		base.StartDismissedState();
    }

	/// <summary>
	/// Each text key is paired with its own injection array.
	/// </summary>
	public void Setup(string titleTextKey, string bodyTextKey, string[] titleInjectionText, string[] bodyInjectionText)
	{
		m_titleText.SetText(titleTextKey, titleInjectionText);
		m_bodyText.SetText(bodyTextKey, bodyInjectionText);
	}
}
