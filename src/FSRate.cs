using UnityEngine;

using LordeRix;

/// <summary>
/// Rate-the-app prompt that uses the UI already present in the main menu scene instead of
/// instantiating a prefab.
/// </summary>
public class FSRate : FSGeneric
{
	private const		string	k_name		=	"Rate";		// Key to find the state from config tables.



	private	UILobbyRate m_uiRate;
	/// <summary>
	/// Toggled by "dont_show" and applied only when the player leaves through "rate" or "later".
	/// </summary>
	private bool m_dontAskAgain;



	// Constructor.
	public FSRate() : base(FlowStateType.RATE, FlowStateLayer.MAIN, k_name)
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
	}

	// Grabs the UI from the main menu scene.
	public override bool AcquireUIFromScene()
	{
		m_uiRate = Object.FindObjectOfType<UILobbyRate>();
		
		// Initialize is called before the null check, so a scene without a UILobbyRate throws here
		// rather than returning false.
		m_uiRate.Initialize(this);

		m_ui = m_uiRate;

		return (m_uiRate != null);
	}

	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if (in_message == "rate")
		{
			// Will send us on to the store page or try to request review via in-app rating API.
			LordeRix.GlobalDirector.Service<PSDKService>().Rate();

			if (m_dontAskAgain)
			{
				LordeRix.GlobalDirector.Service<PSDKService>().NeverAskToRateUsAgain();
			}

			m_flowService.PopState();
			
			return FlowActionResult.EXECUTED;
		}
		else if (in_message == "later")
		{
			if (m_dontAskAgain)
			{
				LordeRix.GlobalDirector.Service<PSDKService>().NeverAskToRateUsAgain();
			}

			m_flowService.PopState();
			return FlowActionResult.EXECUTED;
		}
		else if (in_message == "dont_show")
		{
			// Each press flips the flag, and the tick box is redrawn from it so the two stay in
			// step.
			m_dontAskAgain = !m_dontAskAgain;
			m_uiRate.SetDontAskTickBox(m_dontAskAgain);
			return FlowActionResult.EXECUTED;
		}

		return FlowActionResult.NO_ACTION;
	}


	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}
	
	public override bool RequireCurtainClosedForPresent()
	{
		return false;
	}


	public override void StartPresentingState()
	{
		base.StartPresentingState();

		// Update tick check boxes on Start.
		m_uiRate.SetDontAskTickBox(m_dontAskAgain);
	}
}
