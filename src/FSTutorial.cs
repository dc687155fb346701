/*
 * Drives the global-layer tutorial overlay using a UITutorial found in the loaded scene rather
 * than instantiated, and reports failure when the scene has none.
 */
using UnityEngine;
using LordeRix;

public class FSTutorial : FSGMAD
{
	private const		string		k_name			= "Tutorial";						// Key to find the state from config tables.
	private const		string		k_UIPrefab		= "Prefabs/UI/TutorialUI";

	private UITutorial m_tutorialUI;

	public FSTutorial() : base (FlowStateType.TUTORIAL, FlowStateLayer.GLOBAL, k_name, null)
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
	}

	public override bool AcquireUIFromScene()
	{
		m_tutorialUI = Object.FindObjectOfType<UITutorial>();
		
		// Initialize only when the scene holds a UITutorial.
		if (m_tutorialUI != null)
			m_tutorialUI.Initialize(this);

		m_ui = m_tutorialUI;

		return (m_tutorialUI != null);
	}


	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}
	
	public override bool RequireCurtainClosedForPresent()
	{
		return false;
	}

	public override CurtainBehaviour GetCurtainBehaviourForPresent()
	{
		// Returns CHANGE_DURING as the curtain behaviour for presenting, while
		// RequireCurtainClosedForPresent returning false means presenting does not need a closed
		// curtain.
		return CurtainBehaviour.CHANGE_DURING;
	}
}
