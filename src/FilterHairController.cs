/*
 * Sets up a HairHead for a chosen character, prepares its hair roots for 2D drawing and builds
 * accessory objects attached to hair strands or the head. Either constructor loads a character,
 * initialises the head with it, then runs InitializeRoots and InitializeAccessories in that order,
 * so accessories see roots whose back strands are already removed. Each frame Render moves the
 * hair attachment to the head top and updates accessories, dropping any that have detached.
 * Activate and Deactivate only toggle accessory objects, and Kill unloads the head textures.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class FilterHairController
{
    // NOTE -- These represent each hair root index's z position in 3D space.
    private static readonly float[] k_hairZValues = new float[]
    {
        9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 0,
        9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 0
    };

    /// <summary>
    /// Front-to-back draw order for roots begins here, one step per root.
    /// </summary>
    private const int k_hairSortingOrderBase = 50;
    private const float k_hairZScale = 0.1f;

    private HairHead m_hairHead;
    private FilterAttachment m_hairAttachment;

    #region Attachments
    /// <summary>
    /// Filled by InitializeAccessories and shrunk by Render as attachments reach the NONE state.
    /// </summary>
    private List<Attachment> m_accessoryAttachments = new List<Attachment>();
    #endregion

    /// <summary>
    /// Loads a brand selfie character and passes no texture file name to Init.
    /// </summary>
    public FilterHairController(Characters characterType, HairHead hairHead, FilterAttachment hairAttachment)
    {
        m_hairHead = hairHead;
        m_hairAttachment = hairAttachment;

        Character character = Character.LoadBrandSelfieCharacter(characterType);

        m_hairHead.SetCharacter(character);
        m_hairHead.Init(ResourceLevelSettings.GetInstance().MaxResourceLevelForMemory, true, true, null);

        InitializeRoots();
        InitializeAccessories(character.AttachmentsData);
    }

    public FilterHairController(int archiveIndex, HairHead hairHead, FilterAttachment hairAttachment)
    {
        m_hairHead = hairHead;
        m_hairAttachment = hairAttachment;

        Character character = null;
        string fileName = null;

        // A negative index uses the game's current customer, activating the next one first if none
        // is active; zero and above load a numbered archive character and its saved hair texture.
        if (archiveIndex < 0)
        {
            Game game = GlobalDirector.Service<GameService>().GetGame();

            if (game.ActiveCustomer == Characters.NONE)
            {
                game.ActivateNextCustomer();
            }

            character = game.GetActiveCustomer().GetCharacter();
            fileName = Character.GetHairTexturePersistenceFileName(character) + ".png";
        }
        else
        {
            character = Character.LoadArchiveCharacter(string.Format("Archive{0}", archiveIndex));
            fileName = string.Format("Archive{0}_hair.png", archiveIndex);
        }

        m_hairHead.SetCharacter(character);
        // The file name tells Init which hair texture to use: the customer's persistence name or
        // the archive's hair file.
        m_hairHead.Init(ResourceLevelSettings.GetInstance().MaxResourceLevelForMemory, true, true, fileName);

        InitializeRoots();
        InitializeAccessories(character.AttachmentsData);
    }

    private void InitializeRoots()
    {
        if (m_hairHead.HairRoots == null)
        {
            return;
        }

        // Works on a copy so the removals below do not change the head's own root array.
        List<HairRoot> roots = new List<HairRoot>(m_hairHead.HairRoots);

        int index = roots.Count;
        // Walking backwards keeps RemoveAt from shifting entries that are still to be checked.
        while (index-- > 0)
        {
            if (roots[index].Strand == null)
            {
                roots.RemoveAt(index);
            }
            else if (roots[index].StrandType == HairStrand.StrandType.BACK)
            {
                // Back strands are destroyed and unhooked from their root as well as dropped from
                // this list.
                roots[index].Strand.DestroyStrand();
                roots[index].RemoveStrand();
                roots.RemoveAt(index);
            }
        }

        // Sorts by world z, largest first, so the first root gets sortingOrder 50, the next 51 and
        // so on.
        roots.Sort((HairRoot a, HairRoot b) => { return b.transform.position.z.CompareTo(a.transform.position.z); });

        for (int i = 0; i < roots.Count; i++)
        {
            roots[i].Render.sortingOrder = k_hairSortingOrderBase + i;

            Vector3 position = roots[i].transform.position;
            // Once order is set, z is replaced from the table by hair index: index 0 gets 0.9,
            // index 8 gets 0.1, index 9 and up get 0. HairIndex must lie in 0..31 or the lookup
            // throws.
            position.z = k_hairZValues[roots[i].HairIndex] * k_hairZScale;

            roots[i].transform.position = position;
        }
    }

    private void InitializeAccessories(CharacterAttachments.Data in_data)
    {
        if (in_data == null || in_data.accessories == null)
        {
            return;
        }

        HairHead head = m_hairHead;

        // Accessory entries are matched by comparing each bank entry's sprite with the character
        // data's name; entries with no match are skipped.
        Accessory.Data[] accessoryBank = JsonUtils.ParseJsonFileFromAsset<Accessory.Data[]>("Metadata/AccessoryBank");
        Accessory accessoryPrefab = Resources.Load<Accessory>("Prefabs/Accessories/Accessory");
        // Clears the prefab's active flag, so each copy Instantiate makes starts inactive until it
        // is configured and switched on at the end of the loop.
        accessoryPrefab.gameObject.SetActive(false);

        for (int i = 0; i < in_data.accessories.Count; i++)
        {
            CharacterAttachments.Data.AttachmentData accessoryData = in_data.accessories[i];

            Accessory.Data metadataData = System.Array.Find(accessoryBank, (Accessory.Data _accessory) => { return _accessory.sprite == accessoryData.name; });
            if (metadataData == null)
            {
                continue;
            }

            Accessory instance = Object.Instantiate(accessoryPrefab);
            instance.SetAccessory(metadataData);
            instance.gameObject.hideFlags = HideFlags.HideInHierarchy;

            Attachment attachment = null;
            switch (accessoryData.attachmentType)
            {
                case CharacterAttachments.Data.AttachmentType.HAIR:
                    {
                        // A HAIR accessory needs a root with that strand index that still has a
                        // strand; otherwise no attachment is made and the instance is destroyed
                        // below.
                        HairRoot matchedRoot = System.Array.Find(head.HairRoots, (HairRoot root) => { return root.HairIndex == accessoryData.strandIndex; });
                        HairStrand strand = matchedRoot != null ? matchedRoot.Strand : null;
                        if (strand != null)
                        {
                            attachment = new HairAttachment(instance.transform)
                            {
                                Strand = strand,
                                Length = accessoryData.strandLength,
                                PositionOffset = accessoryData.positionOffset,
                                RotationOffset = accessoryData.rotationOffset,
                                ScaleOffset = accessoryData.scaleOffset,
                            };
                            attachment.SetState(Attachment.AttachmentState.ATTACHED);
                        }
                        break;
                    }
                case CharacterAttachments.Data.AttachmentType.BONE:
                    {
                        // Only the bone named "head" is handled; any other bone name yields no
                        // attachment.
                        if (accessoryData.boneName == "head")
                        {
                            attachment = new TransformAttachment(instance.transform, head.transform)
                            {
                                PositionOffset = Vector3.Scale(accessoryData.positionOffset, accessoryData.scaleOffset),
                                RotationOffset = accessoryData.rotationOffset,
                                ScaleOffset = accessoryData.scaleOffset,
                            };
                            attachment.SetState(Attachment.AttachmentState.ATTACHED);
                        }
                        break;
                    }
            }

            if (attachment == null)
            {
                Object.Destroy(instance.gameObject);
            }
            else
            {
                // Overlay or hair-attached accessories get order 82, above the hair roots when
                // fewer than 33 remain; others get 48, below the first root's 50.
                if (instance.Sorting == Accessory.AccessorySorting.OVERLAY || attachment is HairAttachment)
                {
                    instance.SetSortingOrder(82);
                }
                else
                {
                    instance.SetSortingOrder(48);
                }

                instance.Attachment = attachment;
                m_accessoryAttachments.Add(attachment);

                instance.gameObject.SetActive(true);
            }
        }
    }

    public void Activate()
    {
        for (int i = 0; i < m_accessoryAttachments.Count; i++)
        {
            m_accessoryAttachments[i].Transform.gameObject.SetActive(true);
        }
    }

    public void Deactivate()
    {
        for (int i = 0; i < m_accessoryAttachments.Count; i++)
        {
            m_accessoryAttachments[i].Transform.gameObject.SetActive(false);
        }
    }

    public void Kill()
    {
        m_hairHead.UnloadTextures();
    }

    public void Render(IFilter.FaceInfo info, Matrix4x4 in_matrix)
    {
        // The hair attachment sits at the head top plus an offset in face-size fractions, mapped
        // to world by the matrix.
        Vector2 position = info.headTop;
        Vector2 offset = new Vector2(m_hairAttachment.offset.x * info.width, m_hairAttachment.offset.y * info.height);

        m_hairAttachment.transform.position = in_matrix.MultiplyPoint3x4(position + offset);

        int index = m_accessoryAttachments.Count;
        // Iterates backwards so removing a detached attachment does not skip the next one.
        while (index-- > 0)
        {
            Attachment attachment = m_accessoryAttachments[index];
            attachment.Update();

            if (attachment.State == Attachment.AttachmentState.NONE)
            {
                Object.Destroy(attachment.Transform.gameObject);
                m_accessoryAttachments.RemoveAt(index);
            }
        }
    }
}
