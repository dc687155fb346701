/*
 * Creates a Spine skeleton UI graphic from the assigned data asset and skin, then scales it
 * uniformly so that it fits inside a given container.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;

public class SpineGraphicProvider : MonoBehaviour, IUIGraphicProvider
{
    public SkeletonDataAsset m_skeletonDataAsset;
    public string m_skinName;

    public RectTransform CreateGraphic(RectTransform in_container)
    {
        SkeletonGraphic spineObj = new GameObject("SpineGraphic").AddComponent<SkeletonGraphic>();
        spineObj.skeletonDataAsset = m_skeletonDataAsset;
        spineObj.initialSkinName = m_skinName;

        spineObj.Initialize(true);
        // The mesh is generated here because the size below is read from the bounds of the last
        // generated mesh.
        spineObj.UpdateMesh();

        //get the bounds
        Bounds bounds = spineObj.SpineMeshGenerator.LastGeneratedMesh.bounds;
        Vector2 spritesize = bounds.size * 100f; //multiply the bounds by 100 as the spine objects are generated at 0.01 scale to the world

        Vector2 targetsize = in_container.rect.size;

        // Taking the smaller ratio fits both axes: a 200x100 mesh in a 100x100 container gives
        // min(0.5, 1) = 0.5, so it is shown at 100x50.
        float scale = Mathf.Min(targetsize.x / spritesize.x, targetsize.y / spritesize.y);

        RectTransform rect = spineObj.GetComponent<RectTransform>();
        rect.sizeDelta = spritesize;
        rect.localScale = new Vector3(scale, scale, 1);

        return rect;
    }
}
