/*
 * Handles a tap on an item button whose lock may still be set. If the named lock is locked, it
 * builds a response state that matches the lock type and pushes it onto the flow. It can also
 * arrange for the interaction controller to be added when that response's transaction is approved.
 * Otherwise it logs a free-item click and updates the lock's new-unlock status. The component
 * holds the inspector settings, while the static class does the work and can be called directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FALockedButtonController : MonoBehaviour, IFlowActionMono
{
    public string					m_lockName;
	public string					m_itemCategory;
    public IUIGraphicProvider		m_graphicProvider;
    public UIInteractionController  m_interactionController;

	public FlowActionResult Execute( FlowState in_state )
    {
        return FALockedButtonControllerStatic.Execute( in_state, m_lockName, m_itemCategory, m_graphicProvider, m_interactionController, transform );
	}

	void Awake()
    {
        // Falls back to a graphic provider on the same object when none was assigned. The provider
        // is only passed on to the purchase dialog for COST locks.
        if( m_graphicProvider == null )
        {
            m_graphicProvider = GetComponent<IUIGraphicProvider>();
        }
    }
}

public static class FALockedButtonControllerStatic
{
	public static FlowActionResult Execute( FlowState in_state, string in_lockName, string in_itemCategory, IUIGraphicProvider in_graphicProvider, UIInteractionController in_interactionController, Transform in_uiTransform )
    {
		LockBank lockBank = LockBank.GetInstance();

        if( lockBank.IsLocked( in_lockName ) == true )
        {
            FlowState lockResponse = RespondToLock( in_lockName, in_itemCategory, in_uiTransform, in_graphicProvider );
            if( null != in_interactionController )
            {
                // The transaction is set as the response's invocation transaction and is also
                // registered with the current state. On APPROVED it runs
                // FAAddInteractionControllerCommand for this state and controller.
                FlowTransaction toggleTran = new FlowTransaction( );
                toggleTran.AddStateCommand( FlowTransaction.State.APPROVED, new FAAddInteractionControllerCommand( in_state, in_interactionController ) );
                lockResponse.SetInvocationTransaction( toggleTran );
                in_state.AddTransaction( toggleTran );
            }
            in_state.GetFlowService().PushState( lockResponse );
            return FlowActionResult.EXECUTED_EXCLUSIVE;
        }
        else
        {
            // The logged value joins the active scene name and the item category. For example,
            // scene "DressUp" with category "TOP" gives "DressUp_TOP".
            LordeRix.GlobalDirector.Service< AnalyticsService >( ).LogEvent( "RV_Decoration_Category_Free_Item_Clicked", new object[] { "clicked", string.Format( "{0}_{1}", SceneManager.GetActiveScene( ).name, in_itemCategory ) } );
			lockBank.SetNewUnlock( in_lockName, false, true );
			return FlowActionResult.EXECUTED;
		}
	}

	/// <summary>
	/// Maps a lock to the flow state that should answer it, and the caller pushes the result. The
	/// graphic provider is optional and is only used for COST locks.
	/// </summary>
	public static FlowState RespondToLock( string in_lockName, string in_itemCategory, Transform in_uiTransform, IUIGraphicProvider in_graphicProvider = null )
    {
        FlowState lockResponse = null;

		LockBank lockBank = LockBank.GetInstance();
        LockBank.LockInfo lockInfo = lockBank.GetLockInfo( in_lockName );

        LockBank.LockType lockType = lockInfo.lockType;
        // A reward-video lock falls back to the IAP store when no reward ad is ready, so the
        // player is still offered a way to unlock. Only the local copy of the type changes, not
        // the lock info.
        if( LockBank.LockType.REWARDVIDEO == lockType && FSAd.IsAdReady( FlowStateType.AD_REWARDVIDEO ) == false )
        {
            lockType = LockBank.LockType.IAP;
        }

        // Lock types without a case here leave the result null.
        switch( lockType )
        {
            case LockBank.LockType.REWARDVIDEO:
                {
					LordeRix.GlobalDirector.Service< AnalyticsService >( ).LogEvent( SceneManager.GetActiveScene().name + "_rv_item_clicked", new object[] { "Item", in_itemCategory } );
					lockResponse = new FSAd( FlowStateType.AD_REWARDVIDEO, in_lockName, in_itemCategory );
                }
                break;
            case LockBank.LockType.COST:
                {
                    lockResponse = new FSPurchaseDialog( in_lockName, in_graphicProvider );
                }
                break;
            case LockBank.LockType.IAP:
                {
					LordeRix.GlobalDirector.Service< AnalyticsService >( ).LogEvent( SceneManager.GetActiveScene( ).name + "_iap_item_clicked", new object[] { "Item", in_itemCategory } );
					lockResponse = new FSStore( "Mini", lockInfo.IAP, in_itemCategory );
                }
                break;
            case LockBank.LockType.GENERIC:
                {
                	// The alert is placed at the button's screen position, found by projecting its
                	// world position through the main camera.
                	Vector2 screenSpacePosition = RectTransformUtility.WorldToScreenPoint( Camera.main, in_uiTransform.position );
					lockResponse = new FSSpookAlertBox( LordeRix.GlobalDirector.Service< LordeRix.LocalisationService >( ).GetLocalisedText( "TEXT_LOCK_EVENT" ), screenSpacePosition );
                }
                break;
        }

		return lockResponse;
	}
}
