using UnityEngine;

/// <summary>
/// Flow action component that stores a nails activity type, an item id and the lock type guarding
/// the item through Setup. When executed, it passes all three to the current state's ApplyNailsItem
/// and returns that call's result. The state is cast to FSNails, so it has to be one.
/// </summary>
public class FANailsApply : MonoBehaviour, IFlowActionMono
{
    public static class FANailsApplyStatic
    {

        public static FlowActionResult Execute( FlowState currentState, NailsActivityType type, string id, LockBank.LockType lockedByType )
        {
            FSNails fsNails = currentState as FSNails;
            return fsNails.ApplyNailsItem( type, id, lockedByType );
        }
    }


    private NailsActivityType   m_type;
    private string              m_id;
    private LockBank.LockType   m_lockedByType;


    //. IFlowActionMono
    public void Setup( NailsActivityType type, string id, LockBank.LockType lockedByType )
    {
        m_type = type;
        m_id = id;
        m_lockedByType = lockedByType;
    }

    public FlowActionResult Execute( FlowState state )
    {
        return FANailsApplyStatic.Execute( state, m_type, m_id, m_lockedByType );
    }
}
