/*
 * Makes this object's local transform copy a named bone of the Spine skeleton on its parent after
 * each skeleton update. OnEnable finds the bone on the immediate parent and subscribes only if it
 * exists. OnDisable unsubscribes from the nearest ISkeletonAnimation found upward. The parent must
 * have an ISkeletonAnimation.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SpineBoneFollower : MonoBehaviour
{
    [SerializeField] private string m_boneName;

    private Bone m_bone;

    private void OnBonesUpdated(ISkeletonAnimation animated)
    {
        if (m_bone == null)
        {
            OnDisable();
            return;
        }

        // The bone's world values are in skeleton space. They line up because this object is a
        // child of the skeleton's transform.
        transform.localPosition = new Vector3(m_bone.worldX, m_bone.worldY);
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_bone.WorldRotationX);
        transform.localScale = new Vector3(m_bone.WorldScaleX, m_bone.WorldScaleY, 1.0f);
    }

    private void OnEnable()
    {
        var parentTransform = transform.parent;

        var skeletonAnimation = parentTransform.GetComponent<ISkeletonAnimation>();
        m_bone = skeletonAnimation.Skeleton.FindBone(m_boneName);

        if (m_bone != null)
        {
            skeletonAnimation.UpdateComplete += OnBonesUpdated;
        }
    }

    private void OnDisable()
    {
        var skeletonAnimation = GetComponentInParent<ISkeletonAnimation>();

        if (skeletonAnimation != null)
        {
            skeletonAnimation.UpdateComplete -= OnBonesUpdated;
        }
    }
}
