/*
 * Flow action component that stores a hand activity type and item id through Setup. When executed,
 * it passes them to the current state's ApplyHandItem and returns that call's result. The state is
 * cast to FSHand, so it has to be one.
 */
using UnityEngine;

public class FAHandApply : MonoBehaviour, IFlowActionMono
{
    public static class FAHandApplyStatic
    {
        public static FlowActionResult Execute( FlowState currentState, HandActivityType type, string id )
        {
            FSHand fsHand = currentState as FSHand;
            return fsHand.ApplyHandItem( type, id );
        }
    }


    private HandActivityType m_type;
    private string           m_id;


    //. IFlowActionMono
    public void Setup( HandActivityType type, string id )
    {
        m_type = type;
        m_id = id;
    }

    public FlowActionResult Execute( FlowState state )
    {
        return FAHandApplyStatic.Execute( state, m_type, m_id );
    }
}
