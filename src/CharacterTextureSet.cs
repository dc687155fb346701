/*
 * Loads a character's Spine atlas pages as customisable textures and swaps them into the
 * skeleton's materials, so that later edits to those textures show up on the rendered character.
 * The constructor loads the atlases, replaces the materials, and then fills a static table that
 * maps slot indices to atlas region names. FindRegion uses that table to turn a slot name into an
 * atlas TextureRegion, and the two OverwriteRegion overloads write an image or a flat colour into
 * it. Every texture reference is held under a label built from this instance's serial number, and
 * UnloadTextures releases them all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using LordeRix;
using UnityEngine;

public class CharacterTextureSet
{
    private static readonly string[] k_placeholderAtlasDescFilePathsForResourceLevel = new[] { "CharacterMasterRig/Med/character_master_rig.atlas", "CharacterMasterRig/High/character_master_rig.atlas" };

    public CharacterTextureSet(string in_name, SkeletonAnimation anim, ExtendedTaggedResources.Levels in_level, bool in_displayOnly)
    {
        m_skeletonAnim = anim;
        m_name = in_name;
        // The serial makes this instance's reference label unique, so UnloadTextures releases only
        // the references that this set took.
        m_serial = m_nextSerial++;
        ResourceLevel = in_level;
        TextureScale = 1.0f;
        DisplayOnly = in_displayOnly;

        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        // Create the atlas custommisable textures.
        // These are read-only, as we'll be using them to override final materials, after we've composited our textures.
        m_atlases = ctService.CreateOrLoadSpineAtlasBasedCustomisableTextures(
            GetLabelForReference(), k_placeholderAtlasDescFilePathsForResourceLevel[(int)in_level], false,
            TextureScale, m_name, null,
            (DisplayOnly == true) ? CustomisableTexture.AccessType.READ_ONLY : CustomisableTexture.AccessType.READ_WRITE,
            null
        );

        // This must run before the slot table is built, because it needs m_atlases to be filled.
        OverrideCharacterMaterials(m_skeletonAnim);
        // This has to be after OverrideCharacterMaterials so that they're are real regions to bind to the slots even before template assets have been applied.
        if (s_slotsToRegions == null)
        {
            s_slotsToRegions = new string[m_skeletonAnim.Skeleton.Slots.Count];
            for (int i = 0; i < m_skeletonAnim.Skeleton.Slots.Count; ++i)
            {
                var attachment = m_skeletonAnim.Skeleton.Slots.ElementAt(i).Attachment;
                if (attachment != null)
                {
                    s_slotsToRegions[i] = attachment.Name;
                }
            }
        }
    }

    public float TextureScale { get; private set; }
    public bool DisplayOnly { get; private set; }

    private string GetLabelForReference()
    {
        return "CharacterTextureSet_" + m_serial;
    }

    public void OverwriteRegion(string slotName, string itemTextureFilePath)
    {
        TextureRegion region = FindRegion(slotName);
        if (region == null)
        {
            return;
        }
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        // The texture is registered under this set's label only for the length of the copy, and
        // its reference is removed again just after the blit.
        CustomisableTexture texture = ctService.CreateOrLoadCustomisableTexture(GetLabelForReference(), itemTextureFilePath, itemTextureFilePath + ".bytes", null, CustomisableTexture.AccessType.READ_WRITE);

        // The image is resized to the region's size before the blit. For example, a 128x64 file
        // written into a 64x32 region is resampled to 64x32 first.
        if (region.w != texture.w || region.h != texture.h)
        {
            texture.ResampleTextureWithSize(region.w, region.h, null);
        }

        region.BlitTextureToFullRegion(texture.texture);

        ctService.RemoveTextureReference(texture, GetLabelForReference());
    }

    public void OverwriteRegion(string slotName, Color32 colour)
    {
        TextureRegion region = FindRegion(slotName);
        if (region == null)
        {
            return;
        }
        region.BlitColourToFullRegion(colour);
    }

    public TextureRegion FindRegion(string slotName)
    {
        TextureRegion region = null;
        // Returns null if the slot is unknown, falls outside the cached table, or had no
        // attachment when the table was built.
        int slotIndex = m_skeletonAnim.Skeleton.FindSlotIndex(slotName);
        if (slotIndex < 0 || slotIndex >= s_slotsToRegions.Length)
        {
            return region;
        }
        string trueRegionName = s_slotsToRegions[slotIndex];
        if (string.IsNullOrEmpty(trueRegionName))
        {
            return region;
        }
        // Here we search the underlying atlas regions for the region, rather than using the skin.
        // The skin has already been cached when it first loaded. If it's then overriden by a custom texture, the regions would have been
        // build at the wrong size.
        for (int i = 0; i < m_atlases.Count; i++)
        {
            region = m_atlases[i].GetRegion(trueRegionName);
            if (region != null)
            {
                break;
            }
        }
        return region;
    }

    public void AddReferenceToTextures(string in_label)
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        for (int i = 0; i < m_atlases.Count; i++)
        {
            ctService.AddTextureReference(m_atlases[i], in_label);
        }
    }

    public void ReduceTextures()
    {
        for (int i = 0; i < m_atlases.Count; i++)
        {
            m_atlases[i].ConvertToHalfSizeReadOnly();
        }
    }

    public void ConvertToDisplayOnly()
    {
        // This is one-way: once DisplayOnly is true, later calls do nothing.
        if (!DisplayOnly)
        {
            for (int i = 0; i < m_atlases.Count; i++)
            {
                m_atlases[i].ConvertToDisplayOnly();
            }
            DisplayOnly = true;
        }
    }

    public void UnloadTextures()
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        // Removing every reference under this set's label also covers any temporary ones that
        // OverwriteRegion left behind. After the list is cleared, FindRegion, ReduceTextures and
        // ForceApply find no atlases to work on.
        ctService.RemoveAllTextureReferencesForOwner(GetLabelForReference());
        m_atlases.Clear();
    }

    // Replaces the default gameobject's materials with ones generated at runtime using its maintexture.
    private void OverrideCharacterMaterials(SkeletonAnimation anim)
    {
        MeshRenderer mr = anim.GetComponent<MeshRenderer>();
        // Duplicate materials are removed and the rest sorted by name, so the i-th material is
        // paired with the i-th atlas. The renderer needs at least as many distinct materials as
        // there are atlases.
        Material[] orderedMaterials = mr.sharedMaterials.Distinct().ToArray();

        Array.Sort(orderedMaterials, (a, b) => string.Compare(a.name, b.name));

        for (int i = 0; i < m_atlases.Count; ++i)
        {
            Material originalMaterial = orderedMaterials[i];
            Material newMaterial = new Material(originalMaterial);

            CustomisableTexture atlasOverride = m_atlases[i];
            newMaterial.mainTexture = atlasOverride.texture;

            // Each original material is mapped to a copy whose main texture is the customisable
            // atlas texture. The shared original material is never changed.
            anim.CustomMaterialOverride.AddOrUpdate(originalMaterial, newMaterial);
        }
    }

    public void ForceApply(){
        for( int i = 0; i < m_atlases.Count; i++ )
        {
            // Pushes pending changes on each atlas to its texture, so edits become visible on the
            // character.
            m_atlases[ i ].ApplyModifications();
        }
    }
    private static int m_nextSerial = 0;
    private int m_serial;
    private string m_name;
    private List<CustomisableTexture> m_atlases;

    private SkeletonAnimation m_skeletonAnim;

    public ExtendedTaggedResources.Levels ResourceLevel;

    private static string[] s_slotsToRegions = null;
}
