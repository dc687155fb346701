/*
 * Animated screen whose container is its direct child named Container. It spawns the feed found
 * among its children, inactive ones included, before the base presenting step, and despawns it
 * before the base dismissal.
 */
using UnityEngine;

public class UISpookygram : UIBMonoAnimated
{
    private const string k_name = "UISpookygram";

    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public override void StartPresentingState()
    {
        UISpookygramFeed feed = GetComponentInChildren<UISpookygramFeed>(true);
        if(feed)
        {
            feed.Spawn();
        }

        base.StartPresentingState();
    }

    public override void StartDismissedState()
    {
        UISpookygramFeed feed = GetComponentInChildren<UISpookygramFeed>(true);
        if(feed)
        {
            feed.Despawn();
        }

        base.StartDismissedState();
    }
}
