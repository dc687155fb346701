/*
 * A MonoBehaviour base class that keeps at most one child copy of Prefab. Subclasses say through
 * InstantiatorCondition whether that copy should exist, and Refresh then creates or destroys it to
 * match.
 */
using UnityEngine;

public abstract class ConditionalPrefabInstantiatorMono : MonoBehaviour
{   
    public GameObject Prefab;

    public GameObject Instance;

    public bool RefreshOnStart;

    public bool CreateOnRefresh = true;
    public bool DestroyOnRefresh = true;

    void Start()
    {
        if (RefreshOnStart)
        {
            Refresh();
        }
    }

    void CreateInstance()
    {   
        // Nothing is created if an instance already exists, so calling Refresh more than once
        // never makes duplicates.
        if (Instance == null && Prefab != null)
        {
            Instance = Instantiate(Prefab);
            // Passing false keeps the prefab's own local position, rotation and scale under the
            // new parent.
            Instance.transform.SetParent(transform, false);
        }
    }

    void DestroyInstance()
    {
        if (Instance != null)
        {
            Destroy(Instance);
            Instance = null;
        }
    }

    public void Refresh()
    {
        if (InstantiatorCondition())
        {
            CreateInstance();
        }
        else
        {
            DestroyInstance();
        }
    }

    public abstract bool InstantiatorCondition();
}
