/*
 * Keeps the list of active hair roots and drives them each tick. Fixed update forwards physics to
 * each root's strand, and the frame update first fixes each root's scale and then updates its
 * strand. OnCompleteInitialisation loads the root prefab and finds or creates the "head" object,
 * so CreateRoot depends on that initialisation having run.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class HairService : Service
{
    public Transform Head
    {
        get;
        private set;
    }
    public List<HairRoot> HairRoots
    {
        get;
        private set;
    }
    private GameObject m_rootPrefab;
    public HairService()
    {
        HairRoots = new List<HairRoot>();
    }
    public override void OnCompleteInitialisation()
    {
        m_rootPrefab = Resources.Load("Prefabs/Hair/HairRoot", typeof(GameObject)) as GameObject;
        var head = GameObject.Find("head");
        Head = head != null ? head.transform : new GameObject("head").transform;
    }
    public override void ServiceFixedUpdate()
    {
        if (HairRoots == null)
            return;

        for (int i = 0; i < HairRoots.Count; ++i)
        {
            HairRoots[i].FixedUpdateStrand();
        }
    }
    public override void ServiceUpdate()
    {
        if (HairRoots != null)
        {
            for (int i = 0; i < HairRoots.Count; ++i)
            {
                // Scale is corrected before the strand update so each frame's strand work runs
                // under the counter-scaled transform.
                HairRoots[i].FixScale();
                HairRoots[i].UpdateStrand();
            }
        }
    }
    public HairRoot CreateRoot(Vector3 in_pos)
    {
        GameObject go = GameObject.Instantiate(m_rootPrefab, in_pos, Quaternion.identity);
        HairRoot root = go.GetComponent<HairRoot>();
        HairRoots.Add(root);
        return root;
    }
    public void AddRoot(HairRoot in_root)
    {
        HairRoots.Add(in_root);
    }
    public void RemoveRoot(HairRoot in_root)
    {
        // Only stops updating the root; its GameObject is not destroyed here.
        HairRoots.Remove(in_root);
    }
}
