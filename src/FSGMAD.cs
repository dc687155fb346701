/*
 * Modal or generic flow state that dispatches generic messages through a string-to-command table.
 * A message whose key is in the table runs that command on this state and returns its result; any
 * other message returns NO_ACTION. Passing no table gives an empty one, so every message is
 * ignored until a subclass fills m_MAD.
 */
using System.Collections.Generic;

public class FSGMAD:FSGeneric
{
	protected Dictionary<string, IFlowActionCommand> m_MAD;
	float m_timer;
	
	public FSGMAD(FlowStateType in_type, FlowStateLayer in_layer, string in_name, Dictionary<string, IFlowActionCommand> in_dictionary = null) : base(in_type, in_layer, in_name) 
	{
		if( in_dictionary != null )
		{
			m_MAD = in_dictionary;
		}
		else 
		{
			m_MAD = new Dictionary<string, IFlowActionCommand>();
		}
	}

	public override FlowActionResult HandleGenericMessage (string in_message)
	{
		if( m_MAD.ContainsKey( in_message ) )
		{
			return m_MAD[in_message].Execute( this );
		}
		
		return FlowActionResult.NO_ACTION;
	}
}
