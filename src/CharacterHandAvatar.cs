using Spine.Unity;
using UnityEngine;

/// <summary>
/// Owns one on-screen hand: its skeleton, the hand (colouring, rings, nail touch areas), the nails
/// and the textures they share. The hand twin of CharacterAvatar.
/// </summary>
public class CharacterHandAvatar
{
    private const float k_textureScale = 1f;

    private HandTextureSet m_textureSet;

    public Character Char { get; private set; }
    public CharacterHand Hand { get; private set; }
    public CharacterNails Nails { get; private set; }
    public Transform Trans { get; private set; }
    public SkeletonAnimation SkeletonAnim { get; private set; }
    public CharacterAnimationController AnimController { get; private set; }
    public int SortingOrder { get; private set; }

    /// <summary>
    /// in_trans is the hand rig (a SkeletonAnimation and its MeshRenderer). The character's saved
    /// rings and nails are applied, with default nails when none are saved, and every nail is
    /// composited onto the hand.
    /// </summary>
    public CharacterHandAvatar(Character in_char, Transform in_trans)
    {
        Char = in_char;
        Trans = in_trans;
        SkeletonAnim = in_trans.gameObject.GetComponent<SkeletonAnimation>();
        AnimController = new CharacterAnimationController(SkeletonAnim, in_trans.gameObject.GetComponent<MeshRenderer>(), in_char.Name);
        m_textureSet = new HandTextureSet(in_char.Name, SkeletonAnim, k_textureScale);
        Hand = new CharacterHand(this, SkeletonAnim, m_textureSet);
        Nails = new CharacterNails(this, m_textureSet);
        if (Char.HandData != null)
        {
            Hand.ApplyData(Char.HandData);
        }
        Nails.ApplyData(Char.NailsData != null ? Char.NailsData : CharacterNails.CreateDefaultData());
        Nails.ApplyLoadedTexture();
        Nails.RefreshAllNailDisplayTextureRegions();
        Nails.RebuildAttachmentsForAllRegions();
        m_textureSet.ForceApply();
    }

    /// <summary>
    /// Sorting order is pushed to the skeleton, the rings and the nail attachments.
    /// </summary>
    public void SetSortingOrder(int in_order)
    {
        SortingOrder = in_order;
        AnimController.SetSortingOrder(in_order);
        Hand.SetSortingOrder(in_order);
        Nails.SetSortingOrder(in_order);
    }

    /// <summary>
    /// Shows or hides the hand with its attachments, which live outside the rig's hierarchy.
    /// </summary>
    public void Enable(bool in_enable)
    {
        Trans.gameObject.SetActive(in_enable);
        Hand.EnableAttachments(in_enable);
        Nails.EnableAttachments(in_enable);
    }

    /// <summary>
    /// Releases the nail and hand textures; the avatar must not be drawn or edited afterwards.
    /// </summary>
    public void UnloadTextures()
    {
        Nails.UnloadTextures();
        m_textureSet.UnloadTextures();
    }
}
