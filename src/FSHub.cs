/*
 * Main-layer lobby start state whose UI is found in the scene. The "BUSY" generic message puts it
 * in the busy state. Busy lasts 150 update calls, counted in frames rather than seconds, before
 * Ready is called.
 */
using System;

public class FSHub : FlowState
{
	const string k_name					= "Hub";
	
	
	public FSHub()
	{
		m_name = k_name;
		
		CommonSetup(false);
		
		m_hubUI = UnityEngine.Object.FindObjectOfType<UIHub>();
		m_ui = m_hubUI;
		m_ui.Initialize( this );
		
		m_fsm.Start();
	}
	
	//------------------------------
	// Overriden Public Methods
	public override FlowStateType GetFlowStateType() { return FlowStateType.LOBBY_START; }
	public override FlowStateLayer GetFlowStateLayer() { return FlowStateLayer.MAIN; }
	
	public override void StartActiveState ()
	{
		base.StartActiveState ();
	}

	//------------------------------
	// Overriden Unprotected Methods
	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if( in_message == "BUSY" )
		{
			Busy();
			return FlowActionResult.EXECUTED;
		}
		
		return FlowActionResult.NO_ACTION;
	}
	
	//Busy state
	public override void StartBusyState() 
	{
		base.StartBusyState();
		// The count restarts at 150 on each entry into busy.
		m_busyTimer = 150;
	}

	public override void UpdateBusyState() 
	{
		base.UpdateBusyState();
		// Counting down from 150 means Ready is called on the 151st busy update.
		if( m_busyTimer > 0 ) 
		{
			m_busyTimer--;
		}
		else 
		{
			Ready();
		}
	}
	
	//------------------------------
	// Members
	UIHub m_hubUI;
	
	int m_busyTimer;
}
