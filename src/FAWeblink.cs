/*
 * Component that opens its serialized URL when run as a flow action.
 */
using UnityEngine;

public class FAWeblink : MonoBehaviour, IFlowActionMono
{
    [SerializeField] private string m_url;

    public FlowActionResult Execute(FlowState state)
    {
        return FAWeblinkStatic.Execute(state, m_url);
    }
}
