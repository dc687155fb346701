/*
 * Hair salon activity that owns one child flow state per salon section and switches between them.
 * On first activation it opens the CUT section. SetSection logs analytics, then either replaces
 * the active section state or pushes the new one, resets the current tool and goes busy.
 * UpdateBusyState clears busy once the new section's state is active. Saving writes the active
 * customer's hair and attachments and then the game.
 */
using System;
using LordeRix;
using UnityEngine.SceneManagement;

public class FSHairSalon:FSActivity 
{
	public enum Section
	{
		/// <summary>
		/// NONE is -1 so it lies outside the real sections; COUNT is 6 and is used only as the
		/// dictionary capacity.
		/// </summary>
		NONE = -1,
		ACCESSORIZE,
		STYLE,
		CUT,
		DESIGN,
		COLOR,
		WASH,
		COUNT
	}

	const string 	k_name 							= "HairSalon";
	const Section 	k_initialSection 				= Section.CUT;
	
	UIHairSalon 	m_hairSalonUI;
	
	Section m_currentSection = Section.NONE;
	public Section CurrentSection
	{
		get{ return m_currentSection;}
	}

	System.Collections.Generic.Dictionary<Section,FlowState> m_sectionStates;

	public FSHairSalon(CharacterAnimationService animService, ParallaxService parallaxService)
	{
		m_name = k_name;
		
		CommonSetup(false);
		
		m_hairSalonUI = UnityEngine.Object.FindObjectOfType<UIHairSalon>();
		m_ui = m_hairSalonUI;
		// The same UI object serves as both the flow UI and the activity UI, so validation calls
		// from FSActivity reach it.
		m_activityUI = m_hairSalonUI;
		m_ui.Initialize( this );
		m_hairSalonUI.Setup(animService, parallaxService);

		// The six sections from ACCESSORIZE through WASH each get one state, created once and
		// reused on every switch.
		m_sectionStates = new System.Collections.Generic.Dictionary<Section, FlowState>((int)Section.COUNT);
		m_sectionStates.Add(Section.ACCESSORIZE, new FSHairSalonAccessorize());
		m_sectionStates.Add(Section.DESIGN, new FSHairSalonDesign());
		m_sectionStates.Add(Section.CUT, new FSHairSalonCut());
		m_sectionStates.Add(Section.WASH, new FSHairSalonWash());
		m_sectionStates.Add(Section.STYLE, new FSHairSalonStyle());
		m_sectionStates.Add(Section.COLOR, new FSHairSalonColor());
		m_fsm.Start();
	}

	//Active state
	public override void StartActiveState ()
	{
		// The initial section is opened only when no section has been chosen, so returning to this
		// state keeps the last one.
		if( m_currentSection == Section.NONE )
		{
			SetSection(k_initialSection, UISelectionType.AUTO);
		}
		base.StartActiveState ();
	}

	public override void StartPresentingState()
	{
		LordeRix.GlobalDirector.Service<MusicService>().PlayMusic("Music_SalonTheme");
		base.StartPresentingState();
	}

	//------------------------------
	// Members
	
	//Selected section
	public void SetSection( Section in_section, UISelectionType in_selectionType )
	{
		// Choosing the current section again does nothing, including the analytics event.
		if( m_currentSection == in_section )
		{
			return;
		}
		GlobalDirector.Service<AnalyticsService>().LogEvent("RV_Decoration_Category_Open", in_selectionType == UISelectionType.MANUAL ? "Manually" : "Automatically", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + in_section);

		FlowService flow = GetFlowService();
		FlowState activeState = flow.GetActiveStackState();

		FlowState newState = m_sectionStates[in_section];
		// If a section state is already on top of the stack it is replaced; otherwise the first
		// section is pushed above the salon.
		if( m_sectionStates.ContainsValue(activeState))
		{
			flow.ChangeState(newState);
		}
		else
		{
			flow.PushState(newState);
		}

		LocalDirector localDirector = LocalDirector.GetInstance();

		// The tool is reset only once the local director exists and is ready.
		if(localDirector != null && localDirector.IsReady())
		{
			ToolService toolService = localDirector.GetService<ToolService>();
			if(toolService != null)
			{
				toolService.SetTool(HairTool.Tool.NONE, in_selectionType);
			}
		}
		
		/// Force it to busy for a while
		Busy();
		
		// The field is updated after the switch, so UpdateBusyState checks the new section's
		// state.
		m_currentSection = in_section;
	}
	
	//------------------------------
	// Overriden Public Methods
	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON;
	}
	
	public override FlowStateLayer GetFlowStateLayer()
	{
		return FlowStateLayer.GLOBAL;
	}

	public override void UpdateBusyState ()
	{
		base.UpdateBusyState();
		// Busy clears when no section is set or when the current section's state has reached
		// ACTIVE.
		if( m_currentSection == Section.NONE || m_sectionStates[m_currentSection].GetCurrentState() == FlowStateFSM.State.ACTIVE)
		{
			Ready();
		}
	}
	
	protected override bool SaveCustomer ()
	{
		LordeRix.GlobalDirector global = LordeRix.GlobalDirector.GetInstance();
		GameService gs = global.GetService<GameService>();
		Character character = gs.GetGame().GetActiveCustomer().GetCharacter();
		if( character != null )
		{
			// Only the hair and attachment flags are saved; the game is saved only when the
			// customer has a character, and false is returned otherwise.
			character.Save(Character.k_saveHairFlag | Character.k_saveAttachmentsFlag);
			gs.SaveGame();
			return true;
		}

		return false;
	}
}
