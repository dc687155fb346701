/*
 * Decides when and where ads are shown, sitting between a stat service that counts player actions
 * and a PSDK service that displays ads. On initialisation it creates three stat conditions whose
 * thresholds come from the settings bank, and it listens for each one; when a condition fires, the
 * matching source is appended to an internal queue. ShowImmediateAd shows an ad right away.
 * AdTransitionTriggerPoint runs at scene transitions: it first tries a scheduled session-start ad,
 * and otherwise plays the oldest queued source. OnCompleteInitialisation must run before either
 * method, because it creates the queue and fetches both services.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using LordeRix;

public class AdService : Service
{

    /// <summary>
    /// Where an ad request comes from; SourceToLocation turns each value into a PSDK placement.
    /// COUNT has no case of its own there, so it falls to the interstitial default.
    /// </summary>
    public enum AdSource
    {
        GENERIC = 0,
        GENERIC_REWARDED,
        SELFIE,
        SHARE,
        MOREAPPS,
        SESSIONSTART,
        SCENETRANSITION,

        COUNT
    }

    /// <summary>
    /// Stat condition keys. The same string both creates a condition and registers its listener, so
    /// the two uses must match exactly.
    /// </summary>
    public const string k_sharesKey      = "shares";
    public const string k_selfiesKey = "selfies";
    public const string k_sceneChangesKey = "sceneChanges";


    private StatService m_statService; 
    private PSDKService m_psdk;
    
    // Queue
    private List<AdSource> m_adQueue;

    #region PublicAccess

    public override void OnCompleteInitialisation()
    {
        m_psdk = GlobalDirector.Service<PSDKService>();

        // The queue is created before the listeners are registered, because each listener appends
        // to it.
        m_adQueue = new List<AdSource>();

        // set up the service and listeners
        m_statService = GlobalDirector.Service<StatService>();

        // this connects the stat service to the settings banks. for the dev to change balancing settings 
        m_statService.CreateCondition(k_sharesKey , GameSettingsBank.GetInstance().GetValue<int>("SharesPerAd"));
        m_statService.CreateCondition(k_selfiesKey , GameSettingsBank.GetInstance().GetValue<int>("SelfiesPerAd"));
        m_statService.CreateCondition(k_sceneChangesKey, GameSettingsBank.GetInstance().GetValue<int>("SceneChangesPerAd"));

        m_statService.AddConditionListener(k_sharesKey , QueueShareAd);
        m_statService.AddConditionListener(k_selfiesKey , QueueSelfieAd);
        m_statService.AddConditionListener(k_sceneChangesKey, QueueSceneChangeAd);
    }

    public override void ServiceUpdate()
    {
    }

    /// <summary>
    /// GENERIC, SELFIE and SHARE all map to inScene. GENERIC_REWARDED has no case and would fall to
    /// interstitial, but both callers route it to ShowRewardedAd before reaching this mapping.
    /// </summary>
    PSDKService.PSDKLocation SourceToLocation(AdSource in_adSource)
    {
        switch (in_adSource)
        {
            case AdSource.GENERIC:
                return PSDKService.PSDKLocation.inScene;
            case AdSource.SELFIE:
                return PSDKService.PSDKLocation.inScene;
            case AdSource.SHARE:
                return PSDKService.PSDKLocation.inScene;
            case AdSource.MOREAPPS:
                return PSDKService.PSDKLocation.moreApps;
            case AdSource.SESSIONSTART:
                return PSDKService.PSDKLocation.sessionStart;
            case AdSource.SCENETRANSITION:
                return PSDKService.PSDKLocation.sceneTransitions;

            default:
                return PSDKService.PSDKLocation.interstitial;
        }
    }

    /// <summary>
    /// Returns whether the PSDK reported showing an ad, and false when the PSDK service is missing.
    /// Selfie and share requests also need IsConditionMet to be true for their key. Rewarded
    /// requests skip the location mapping.
    /// </summary>
    public bool ShowImmediateAd(AdSource in_adSource)
    {
        switch (in_adSource)
        {
            case AdSource.SELFIE:
                // && binds tighter than ?:, so both the null check and the condition must pass
                // before ShowLocationAd is called.
                return m_psdk != null && m_statService.IsConditionMet(k_selfiesKey) ? m_psdk.ShowLocationAd(SourceToLocation(in_adSource)) : false;
            case AdSource.SHARE:
                return m_psdk != null && m_statService.IsConditionMet(k_sharesKey) ? m_psdk.ShowLocationAd(SourceToLocation(in_adSource)) : false;
            case AdSource.GENERIC_REWARDED:
                return m_psdk != null ? m_psdk.ShowRewardedAd() : false;
            default:
                return m_psdk != null ? m_psdk.ShowLocationAd(SourceToLocation(in_adSource)) : false;
        }
    }

    /// <summary>
    /// Returns true only when an ad started. A scheduled session-start ad has priority: if it
    /// shows, the scene-transition location is not reported and the queue is left untouched.
    /// Otherwise sceneTransitions is reported on every call, whether or not an ad then plays.
    /// in_flowAction goes to ShowLocationAd but not to ShowRewardedAd.
    /// </summary>
    public bool AdTransitionTriggerPoint(IFlowActionCommand in_flowAction)
    {
        // SessionStart Ad
        if (m_psdk.IsSessionStartAdScheduled ())
        {
            m_psdk.ReportLocation (PSDKService.PSDKLocation.sessionStart);
            bool success = m_psdk.ShowLocationAd (PSDKService.PSDKLocation.sessionStart , in_flowAction);
            if (success)
            {
                return true;
            }
        }

        m_psdk.ReportLocation (PSDKService.PSDKLocation.sceneTransitions);

        // ScenTransition Ad
        if (m_adQueue.Count > 0)
        {
            // Play ad
            AdSource source = m_adQueue[0];

            // DeQueueAd looks for the first entry equal to the head, which is the head itself, so
            // this always removes index 0. One entry is used up per transition even if the ad then
            // fails to show.
            if (DeQueueAd(m_adQueue[0]))
            {
                switch (source)
                {
                    case AdSource.GENERIC_REWARDED:
                        return m_psdk != null ? m_psdk.ShowRewardedAd () : false;
                        
                    default:
                        return m_psdk != null ? m_psdk.ShowLocationAd (SourceToLocation (source) , in_flowAction) : false;
                }
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Scans from the front and removes only the first matching entry, so duplicates stay queued;
    /// returns false when no entry matches.
    /// </summary>
    bool DeQueueAd(AdSource in_adSource)
    {
        for (int i = 0; i < m_adQueue.Count; ++i)
        {
            if (m_adQueue[i] == in_adSource)
            {
                m_adQueue.RemoveAt(i);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Condition listener callbacks. Each call adds one entry, so conditions that fire several
    /// times before a transition stack entries, which are then played one per transition.
    /// </summary>
    void QueueShareAd()
    {
        m_adQueue.Add(AdSource.SHARE);
    }

    void QueueSelfieAd()
    {
        m_adQueue.Add(AdSource.SELFIE);
    }

    void QueueSceneChangeAd()
    {
        m_adQueue.Add(AdSource.SCENETRANSITION);
    }

    
}
