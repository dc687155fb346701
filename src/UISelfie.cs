/*
 * Selfie screen view that forwards validation progress to a validate button and logs an analytics
 * event when it opens.
 */
using UnityEngine;
using LordeRix;

public class UISelfie : UIBase
{
	private const string k_name = "UISelfie";

	UIValidateButton m_validateButton;

	private void Start()
	{
		// The button is searched for across the whole scene, not just among this object's
		// children.
		m_validateButton = FindObjectOfType<UIValidateButton>();
	}

	public bool SetValidationProgress(float progress)
	{
		if (m_validateButton != null) 
		{
			return m_validateButton.SetValidationProgress (progress);
		}

		return false;
	}

	public override void StartPresentingState()
	{
		base.StartPresentingState();
		// An open event is logged every time presenting starts.
		GlobalDirector.Service<AnalyticsService>().LogEvent("RV_Decoration_Category_Open","Automatically", "Selfie_Filters");
	}

	public override void StartInitializationState()
	{
		// The container is this object itself, so the dismissed state deactivates the whole view.
		m_UIContainer = gameObject;
	}

	public override void StartDismissedState()
	{
		m_UIContainer.SetActive(false);
	}
}
