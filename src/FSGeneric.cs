/// <summary>
/// Concrete flow state whose type, layer and name come from constructor arguments. The fields are
/// stored before CommonSetup and before the state machine starts, and most of the event, ad and
/// timed states build on it.
/// </summary>
public class FSGeneric:FlowState
{
	FlowStateType m_type;
	FlowStateLayer m_layer;

	public FSGeneric(FlowStateType in_type, FlowStateLayer in_layer, string in_name)
	{
		m_type = in_type;
		m_layer = in_layer;
		m_name = in_name;
		
		CommonSetup(false);
		
		m_fsm.Start();
	}
	
	//------------------------------
	// Overriden Public Methods
	public override FlowStateType GetFlowStateType() 			{ return m_type; }
	public override FlowStateLayer GetFlowStateLayer() 			{ return m_layer; }
}
