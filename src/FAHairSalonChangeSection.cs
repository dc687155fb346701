/*
 * Changes the hair-salon section, either to a fixed section or one step from the current one. The
 * component and the command hold the same three settings and both forward them to the static
 * helper, which does the work.
 */
using UnityEngine;

public class FAHairSalonChangeSection : MonoBehaviour, IFlowActionMono
{
	public enum RelativeChange
	{
		NONE,
		PREVIOUS,
		NEXT
	}

	public RelativeChange m_relativeChange;

	/// <summary>
	/// Leaving this at NONE makes the helper use m_relativeChange instead of a fixed section.
	/// </summary>
	public FSHairSalon.Section m_section = FSHairSalon.Section.NONE;

	public UISelectionType m_selectionType = UISelectionType.MANUAL;

	public FlowActionResult Execute(FlowState in_state)
	{
		return FAHairSalonChangeSectionStatic.Execute(in_state, m_section, m_relativeChange, m_selectionType);
	}
}
public class FAHairSalonChangeSectionCommand : IFlowActionCommand
{
	protected FSHairSalon.Section m_section;

	protected FAHairSalonChangeSection.RelativeChange m_relativeChange;

	protected UISelectionType m_selectionType;

	public FAHairSalonChangeSectionCommand(FSHairSalon.Section in_section, FAHairSalonChangeSection.RelativeChange in_relativeChange, UISelectionType in_selectionType)
	{
		m_section = in_section;
		m_relativeChange = in_relativeChange;
		m_selectionType = in_selectionType;
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		return FAHairSalonChangeSectionStatic.Execute(in_state, m_section, m_relativeChange, m_selectionType);
	}
}
public static class FAHairSalonChangeSectionStatic
{
	public static FlowActionResult Execute(FlowState in_currentState, FSHairSalon.Section in_section, FAHairSalonChangeSection.RelativeChange in_relativeChange, UISelectionType in_selectionType)
	{
		FSHairSalon hairSalonState = in_currentState as FSHairSalon;
		if (hairSalonState == null)
		{
			// Returns NO_ACTION, not NOT_EXECUTED, when the current state is not a hair salon.
			return FlowActionResult.NO_ACTION;
		}
		if (in_section == FSHairSalon.Section.NONE)
		{
			int sectionIndex = (int)hairSalonState.CurrentSection;
			// Only PREVIOUS steps back; NEXT and NONE both step forward. Clamp keeps the result
			// between 0 and 5: from index 5, NEXT gives 6, which clamps to 5, and from 0, PREVIOUS
			// gives -1, which clamps to 0.
			sectionIndex = ((in_relativeChange != FAHairSalonChangeSection.RelativeChange.PREVIOUS) ? (sectionIndex + 1) : (sectionIndex - 1));
			hairSalonState.SetSection((FSHairSalon.Section)Mathf.Clamp(sectionIndex, 0, 5), in_selectionType);
		}
		else
		{
			hairSalonState.SetSection(in_section, in_selectionType);
		}
		return FlowActionResult.EXECUTED;
	}
}
