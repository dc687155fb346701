/*
 * Single-button dialog whose title and body come from localisation keys with injected values.
 * Showing and hiding use the animated base.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIOkDialog : UIBMonoAnimated
{
    [SerializeField]
    private TextLocalisationMono m_titleText;

	[SerializeField]
	private TextLocalisationMono m_bodyText;

    private const string k_name = "UIOkDialog";
    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }
    /// <summary>
    /// Each text key is paired with its own injection array, which the localised text uses when it
    /// is set.
    /// </summary>
    public void Setup(string titleTextKey, string bodyTextKey, string[] titleInjectionText, string[] bodyInjectionText)
    {
        m_titleText.SetText(titleTextKey, titleInjectionText);
		m_bodyText.SetText(bodyTextKey, bodyInjectionText);
    }

	public override void StartPresentingState()
	{
		// Moving the dialog to the last sibling draws it above the other UI under the same parent.
		this.transform.SetAsLastSibling();

		base.StartPresentingState();
	}

	public override void StartDismissedState()
	{
        // The container is hidden before the base handles the dismissed state.
        m_UIContainer.SetActive(false);

        base.StartDismissedState();
    }
}
