/*
 * Keeps a button's locked look in step with LockBank. SetLockName stores the lock and category,
 * records the bank's Generation, refreshes UIButtonStatus and reads whether the lock is a
 * reward-video one. Start runs it with the serialized values. Update compares Generation each
 * frame and refreshes only when it has changed, skipping this while the interaction controller is
 * globally disabled. Reward-video availability is logged to analytics on start and on pause
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(UIButtonStatus))]
public class UILockedButtonStatusController : MonoBehaviour
{
    [SerializeField] private string m_lockName = null;
    [SerializeField] private string m_categoryName = null;
    
    private UIInteractionController m_interactionController = null;
    /// <summary>
    /// Bank generation seen at the last refresh; a different current value triggers another
    /// refresh.
    /// </summary>
    private int m_lockBankGeneration;
    /// <summary>
    /// Changes only when the bank has info for the lock; a null GetLockInfo leaves the previous
    /// value.
    /// </summary>
    private bool m_isRewardVideo = false;

    public void SetLockName(string in_lockName, string in_categoryName)
    {
        m_lockName = in_lockName;

        m_categoryName = in_categoryName;

        LockBank lockBank = LockBank.GetInstance();
        m_lockBankGeneration = lockBank.Generation;
        GetComponent<UIButtonStatus>().RefreshLockStatus(m_lockName);

        LockBank.LockInfo lockInfo = lockBank.GetLockInfo(m_lockName);
        if (lockInfo != null)
        {
            m_isRewardVideo = lockInfo.RewardVideo;
        }
    }

    public string GetLockName()
    {
        return m_lockName;
    }

    ///////////////////////////////////////////////////////////////////////////
    // UNITY FUNCS
    ///////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        // May be null, in which case Update skips its interactability check.
        m_interactionController = GetComponent<UIInteractionController>();
    }

    private void Start ()
    {
        SetLockName(m_lockName, m_categoryName);        

        // Must come after SetLockName, which sets m_isRewardVideo.
        FireRVAvailableMetricEvent();
    }

    private void FireRVAvailableMetricEvent()
    {
        if (m_isRewardVideo)
        {
            if (FSAd.IsAdReady(FlowStateType.AD_REWARDVIDEO))
            {
                // The event name is the active scene name plus a suffix, e.g. scene "Shop" gives
                // "Shop_rv_item_available_imp", with the category as the "Item" value.
                LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_rv_item_available_imp", "Item", m_categoryName);
            }
            else
            {
                LordeRix.GlobalDirector.Service<AnalyticsService>().LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_rv_item_not_available_imp", "Item", m_categoryName);
            }

        }
    }

    private void OnApplicationPause(bool in_paused)
    {
        // Fires on both pause and resume, since in_paused is not checked.
        FireRVAvailableMetricEvent();
    }

    private void Update()
    {
        // While globally non-interactable, bank changes are not applied; the stored generation
        // stays old, so the refresh happens on the first frame after interactability returns.
        if (m_interactionController != null
         && !m_interactionController.GlobalInteractable)
        {
            return;
        }

        LockBank lockBank = LockBank.GetInstance();
        if (lockBank.Generation == m_lockBankGeneration)
        {
            return;
        }

        m_lockBankGeneration = lockBank.Generation;
        GetComponent<UIButtonStatus>().RefreshLockStatus(m_lockName);
    }

}
