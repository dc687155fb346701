/*
 * Creates accessory sprites and pins them to the active customer's avatar. CreateAccessory clones
 * a prefab and fills it through SetAccessory. It then attaches the clone either to a front hair
 * strand or to the "head" bone. Next it sets the render order through SetSortingOrder and
 * registers the accessory and its attachment with the avatar.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LordeRix;


public class Accessory : MonoBehaviour
{
  #region Enums

  public enum AccessorySorting
  {
    SURFACE,
    OVERLAY,
  }

  public enum AccessoryType
  {
    BOTH,
    HAIR,
    HEAD,
  }

  #endregion
  #region Classes

  public class Data
  {
    #region Fields

    public string sprite;
    public AccessoryType type;
    public AccessorySorting sorting;
    public Vector2 offset;
    public Vector2 scaleLimits;
    public string themeKey;

    #endregion
  }

  #endregion
  #region Properties

  public string Name { get; private set; }

  public AccessoryType Type { get; private set; }

  public AccessorySorting Sorting { get; private set; }

  public Collider2D Collider { get; private set; }

  public Vector2 Offset { get; private set; }

  public Vector2 ScaleLimits { get; private set; }

  public Attachment Attachment { get; set; }

  #endregion
  #region Methods

  /// <summary>
  /// Copies the data into the properties and sets the sprite. The old collider is then removed, and
  /// a fresh BoxCollider2D is added after the sprite change.
  /// </summary>
  public void SetAccessory(Data in_data)
  {
    name = "Accessory-" + in_data.sprite;
    Name = in_data.sprite;
    Type = in_data.type;
    Sorting = in_data.sorting;

    Offset = in_data.offset;
    ScaleLimits = in_data.scaleLimits;

    GetComponent<UISpriteSetter>().SetSprite(in_data.sprite);

    Destroy(Collider);
    Collider = gameObject.AddComponent<BoxCollider2D>();
  }

  /// <summary>
  /// The accessory is drawn one above the given order, and ten more above that for overlay or
  /// hair-attached accessories. With an order of 5, that gives 6, or 16. Attachment must be
  /// assigned first for the hair case to count.
  /// </summary>
  public void SetSortingOrder(int in_order)
  {
    Renderer rend = GetComponent<Renderer>();

    if (rend == null)
      return;

    rend.sortingOrder = in_order + 1;

    if ((Sorting == AccessorySorting.OVERLAY) || (Attachment is HairAttachment))
      rend.sortingOrder += 10;
  }

  public static Accessory CreateAccessory(Data in_accessory)
  {
    LocalDirector director = LocalDirector.GetInstance();
    HairService hair_service = director.GetService<HairService>();
    CharacterAvatarService avatar_service = director.GetService<CharacterAvatarService>();

    Game.Customer customer = GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer();
    CharacterAvatar avatar = avatar_service.TryGetAvatar(customer.GetCharacter());
    CharacterAttachments attach = avatar.Attachments;

    // Returns null when the avatar can take no more accessories, so callers must check the result.
    if (!attach.CanAddAccessory)
      return null;

    Accessory accessory_prefab = Resources.Load<Accessory>("Prefabs/Accessories/Accessory");

    // The prefab is deactivated before cloning so the instance starts inactive until it is fully
    // set up at the end.
    accessory_prefab.gameObject.SetActive(false);

    Accessory accessory_instance = Instantiate(accessory_prefab);

    accessory_instance.SetAccessory(in_accessory);
    accessory_instance.gameObject.hideFlags = HideFlags.HideInHierarchy;

    Attachment attachment = null;

    // BOTH and HAIR accessories pick a random front strand and a random point along its length.
    // HEAD accessories, or any accessory when no front strand exists, fall back to the head bone
    // below.
    if (accessory_instance.Type != AccessoryType.HEAD)
    {
      List<HairStrand> surface_strands = new List<HairStrand>();
      List<HairRoot> hair_roots = hair_service.HairRoots;

      for (int i = 0; i < hair_roots.Count; ++i)
      {
        if ((hair_roots[i].Strand != null) && (hair_roots[i].StrandType == HairStrand.StrandType.FRONT))
          surface_strands.Add(hair_roots[i].Strand);
      }

      if (surface_strands.Count > 0)
      {
        HairStrand strand = surface_strands[UnityEngine.Random.Range(0, surface_strands.Count)];
        attachment = new HairAttachment(accessory_instance.transform, strand, UnityEngine.Random.Range(0f, strand.Length));
      }
    }

    if (attachment == null)
      attachment = new BoneAttachment(accessory_instance.transform, avatar.AnimController.Animation, "head");

    // The attachment is set before the sorting order because SetSortingOrder checks for
    // HairAttachment.
    accessory_instance.Attachment = attachment;
    accessory_instance.SetSortingOrder(avatar.SortingOrder);

    attach.Accessories.Add(accessory_instance);
    attach.Attachments.Add(attachment);

    accessory_instance.gameObject.SetActive(true);
    return accessory_instance;
  }

  #endregion
}
