/*
 * Command form of the web link action: it stores a URL at construction and opens it on Execute.
 */
using UnityEngine;

public class FAWeblinkCommand : IFlowActionCommand
{
	protected string m_url;
	
	public FAWeblinkCommand(string url)
	{
		m_url = url;
	}

    public FlowActionResult Execute(FlowState state)
    {
        return FAWeblinkStatic.Execute(state, m_url);
    }
}
