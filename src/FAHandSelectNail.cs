/*
 * Flow action component that holds a nail region, set in the inspector or through Setup. When
 * executed, it asks the current state, which must be an FSHand, to edit that nail and returns its
 * result.
 */
using UnityEngine;

public class FAHandSelectNail : MonoBehaviour, IFlowActionMono
{
    public static class FAHandSelectNailStatic
    {
        public static FlowActionResult Execute( FlowState currentState, CharacterNails.Regions in_nail )
        {
            FSHand fsHand = currentState as FSHand;
            return fsHand.EditNail( in_nail );
        }
    }


    public CharacterNails.Regions m_nail;


    //. IFlowActionMono
    public void Setup( CharacterNails.Regions in_nail )
    {
        m_nail = in_nail;
    }

    public FlowActionResult Execute( FlowState state )
    {
        return FAHandSelectNailStatic.Execute( state, m_nail );
    }
}
