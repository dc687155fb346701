/*
 * A service that, once initialisation is complete, finds every instantiator component in the scene
 * and refreshes each one. RefreshInstantiators can be called again later to re-check their
 * conditions.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class ConditionalPrefabService : Service
{
    List<ConditionalPrefabInstantiatorMono> m_instantiators = new List<ConditionalPrefabInstantiatorMono>();

    public override void OnCompleteInitialisation() {
        FindInstantiatorsInScene();
        RefreshInstantiators();
    }

    private void FindInstantiatorsInScene()
    {
        // The scan runs only during initialisation, so instantiators created afterwards are not in
        // the list and are not refreshed.
        ConditionalPrefabInstantiatorMono[] instantiators = FindObjectsOfType<ConditionalPrefabInstantiatorMono>();

        m_instantiators.Clear();
        foreach (var item in instantiators)
        {
            m_instantiators.Add(item);
        }
    }

    public void RefreshInstantiators()
    {
        foreach (var item in m_instantiators)
        {
            item.Refresh();
        }
    }
}
