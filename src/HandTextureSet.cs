/*
 * Gives one Spine skeleton animation its own editable copies of atlas textures and routes per-slot
 * edits onto them. The constructor loads the atlases under a label unique to this instance and
 * marks every region as Spine-backed. It then swaps the renderer's materials for copies that use
 * those textures. On the first construction it also records, in a static table shared by all
 * instances, which attachment each skeleton slot shows. Slot edits (image, flat colour, gradient)
 * resolve a slot to its region through that table and draw into it. UnloadTextures drops the
 * references held under this instance's label and empties the atlas list.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using LordeRix;
using UnityEngine;

public class HandTextureSet
{
	const string k_placeholderAtlasDescFilePath = "Nails/HandAvatar/skeleton.atlas";

	/// <summary>
	/// Taken from the static counter, so each instance has its own value; used to build the owner
	/// label for texture references.
	/// </summary>
	int m_serial;
	string m_name;
	List<CustomisableTexture> m_atlases;
	SkeletonAnimation m_skeletonAnim;

	/// <summary>
	/// Maps each slot index to the name of the attachment that slot showed when the first instance
	/// was built; a null entry means that slot had no attachment.
	/// </summary>
	static string[] s_slotsToRegions;

	static int m_nextSerial = 0;

	public HandTextureSet(string in_name, SkeletonAnimation in_anim, float in_scale)
	{
		m_skeletonAnim = in_anim;
		m_name = in_name;

		m_serial = m_nextSerial++;

		// NOTE: Use this anim as a placeholder!

		var service = GlobalDirector.Service<CustomisableTextureService>();
		// The atlas layout always comes from the fixed placeholder description, whatever animation
		// is passed in; the name and scale are passed through to the service.
		m_atlases = service.CreateOrLoadSpineAtlasBasedCustomisableTextures(GetLabelForReference(), k_placeholderAtlasDescFilePath, true, in_scale, m_name);
		for(int i = 0; i < m_atlases.Count; ++i)
		{
			var regionNames = m_atlases[i].GetRegionNames();
			for(int j = 0; j < regionNames.Length; ++j)
			{
				m_atlases[i].GetRegion(regionNames[j]).spine = true;
			}
		}

		OverrideCharacterMaterials(m_skeletonAnim);

		// Built once from the first animation seen. Every later instance indexes it with its own
		// skeleton's slot indices, so all skeletons are expected to share the same slot order.
		if(s_slotsToRegions == null)
		{
			s_slotsToRegions = new string[m_skeletonAnim.Skeleton.Slots.Count];
			for(int i = 0; i < m_skeletonAnim.Skeleton.Slots.Count; ++i)
			{
				var attachment = m_skeletonAnim.Skeleton.Slots.ElementAt(i).Attachment;
				if(attachment != null)
				{
					s_slotsToRegions[i] = attachment.Name;
				}
			}
		}
	}

	string GetLabelForReference()
	{
		return "HandTextureSet_" + m_serial.ToString();
	}

	// NOTE: Overwrites the default texture with new.
	public void OverwriteRegion(string slotName, string itemTextureFilePath)
	{
        // An unknown slot or missing region makes the overwrite do nothing. Otherwise the image is
        // loaded under this instance's label and resampled if needed, then blitted over the whole
        // region.
        var region = FindRegionForSlot(slotName);
        if (region == null) return;

        var service = GlobalDirector.Service<CustomisableTextureService>();
		var custTex = service.CreateOrLoadCustomisableTexture(GetLabelForReference(), itemTextureFilePath, itemTextureFilePath);
        // The image is resampled when either dimension differs; for example, a 64x64 image written
        // into a 32x48 region is first resampled to 32x48.
        if (region.w != custTex.w || region.h != custTex.h)
        {
            custTex.ResampleTextureWithSize(region.w, region.h);
        }
		region.BlitTextureToFullRegion(custTex.texture);
        // Balances the reference taken when the image was loaded above, so the temporary texture
        // is not left counted under this label.
        service.RemoveTextureReference(custTex, GetLabelForReference());
    }

    public void OverwriteRegion(string slotName, Color32 colour)
    {
        var region = FindRegionForSlot(slotName);
        if (region == null) return;
        region.BlitColourToFullRegion(colour);
    }

    /// <summary>
    /// Fills a work copy of the region with the gradient, then pushes it back into the atlas;
    /// ColorGradientFill defines how the colours map across the region.
    /// </summary>
    public void ColourizeRegion(string slotName, Color[] in_gradient)
    {
        var region = FindRegionForSlot(slotName);
        if (region == null) return;

        region.PrepareDefaultWorkRegion();
        region.ColorGradientFill(region, in_gradient);
        region.PushWorkArray(true);
    }

    /// <summary>
    /// Resolves the slot name to a skeleton slot index, then to the recorded attachment name, then
    /// to the first atlas holding a region of that name. Returns null if the slot is unknown, lies
    /// outside the table, had no attachment, or no atlas has the region.
    /// </summary>
    public TextureRegion FindRegionForSlot(string slotName)
	{
		TextureRegion region = null;
		var slot = m_skeletonAnim.Skeleton.FindSlotIndex(slotName);
		if(slot < 0 || slot >= s_slotsToRegions.Length)
		{
			return region;
		}
		string attachmentName = s_slotsToRegions[slot];
		if(string.IsNullOrEmpty(attachmentName))
		{
			return region;
		}

		for(int i = 0; i < m_atlases.Count; ++i)
		{
			region = m_atlases[i].GetRegion(attachmentName);
			if(region != null)
			{
				break;
			}
		}

		return region;
	}

	/// <summary>
	/// Searches the atlases in order and returns the first match, so a name present in several
	/// atlases resolves to the earliest one.
	/// </summary>
	public TextureRegion GetRegionWithName(string in_name)
	{
		for(int i = 0; i < m_atlases.Count; ++i)
		{
			var region = m_atlases[i].GetRegion(in_name);
			if(region != null)
			{
				return region;
			}
		}

		return null;
	}

	/// <summary>
	/// Adds a reference for each atlas under the given label, on top of the references held under
	/// this instance's own label.
	/// </summary>
	public void AddReferenceToTextures( string in_label )
	{
		var service = GlobalDirector.Service<CustomisableTextureService>();
		for(int i = 0; i < m_atlases.Count; ++i)
		{
			service.AddTextureReference(m_atlases[i], in_label);
		}
	}

	public void ReduceTextures()
	{
		for(int i = 0; i < m_atlases.Count; ++i)
		{
			m_atlases[i].ConvertToHalfSizeReadOnly();
		}
	}

	public void UnloadTextures()
	{
        var service = GlobalDirector.Service<CustomisableTextureService>();
        // Releases every reference owned by this instance's label; once the list is cleared, slot
        // and name lookups return null.
        service.RemoveAllTextureReferencesForOwner(GetLabelForReference());
        m_atlases.Clear();
	}

	/// <summary>
	/// Sorts the distinct shared materials by name, pairs the i-th material with the i-th atlas,
	/// and maps each original to a copy textured with that atlas. There must be at least as many
	/// distinct materials as atlases.
	/// </summary>
	void OverrideCharacterMaterials( SkeletonAnimation anim )
	{
		var renderer = anim.GetComponent<MeshRenderer>();
		// Distinct removes repeated entries so each material is mapped only once.
		var materials = renderer.sharedMaterials.Distinct().ToArray();

		// NOTE: Enforce a stable sort order for material override mapping
		System.Array.Sort(materials, delegate(Material a, Material b)
		{
			return string.Compare(a.name, b.name);
		});

		for(int i = 0; i < m_atlases.Count; ++i)
        {
            var mat = materials[i];
            var newMat = new Material(mat);
            var cTex = m_atlases[i];
            newMat.mainTexture = cTex.texture;
            anim.CustomMaterialOverride.AddOrUpdate(mat, newMat);
        }
	}

	/// <summary>
	/// Commits the pending modifications on each atlas.
	/// </summary>
	public void ForceApply( )
	{
		for(int i = 0; i < m_atlases.Count; ++i)
		{
			m_atlases[i].ApplyModifications();
		}
	}
}
