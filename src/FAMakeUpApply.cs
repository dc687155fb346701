/*
 * Flow action component that stores a make-up activity type, an item id and the lock type guarding
 * the item through Setup. When executed, it passes all three to the current state's
 * ApplyMakeUpItem and returns that call's result. The state is cast to FSMakeUp, so it has to be
 * one.
 */
using UnityEngine;

public class FAMakeUpApply : MonoBehaviour, IFlowActionMono
{
    public static class FAMakeUpApplyStatic
    {

        public static FlowActionResult Execute( FlowState currentState, MakeUpActivityType type, string id, LockBank.LockType lockedByType )
        {
            FSMakeUp fsMakeUp = currentState as FSMakeUp;
            return fsMakeUp.ApplyMakeUpItem( type, id , lockedByType);
        }
    }


    private MakeUpActivityType m_type;
    private string             m_id;
    private LockBank.LockType  m_lockedByType;


    //. IFlowActionMono
    public void Setup( MakeUpActivityType type, string id, LockBank.LockType lockedByType )
    {
        m_type = type;
        m_id = id;
        m_lockedByType = lockedByType;
    }

    public FlowActionResult Execute( FlowState state )
    {
        return FAMakeUpApplyStatic.Execute( state, m_type, m_id, m_lockedByType );
    }
}
