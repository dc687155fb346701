/*
 * Dresses a Spine skeleton by writing outfit images into a shared CharacterTextureSet and hiding
 * slots that an outfit replaces. The constructor applies a base body outfit. AddClothing then
 * removes clashing categories, saves and hides slots, paints each outfit slot and records
 * slot-to-outfit pairs in Clothing. RemoveClothing reverses this and restores the saved
 * attachments. After most changes a modesty check re-adds a default top or bottom when none is
 * worn. CreateData and ApplyData turn the worn outfits into a set of ids and back.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class CharacterBody
{
	/// <summary>
	/// Remembers the attachments an outfit hid, in the same order as its GetSlotsToDisable list, so
	/// removing that outfit can put them back.
	/// </summary>
	private class RestoreSlotData
	{
		public OutfitData m_outfit;

		public Spine.Attachment[] m_attachments;
	}

	public enum ClothingMode
	{
		NORMAL,
		ROBED
	}

	public class Data
	{
		public HashSet<string> Clothing;
	}

	private static readonly Color32 k_clearColour = new Color32(0, 0, 0, 0);

	private const string k_holdingAnimation = "hold_accessory";

	private const uint k_toplessFlag = 1u;

	private const uint k_bottomlessFlag = 2u;

	private CharacterTextureSet m_textureSet;

	private Spine.Skeleton m_skeleton;

	private ClothingMode m_clothingMode;

	/// <summary>
	/// Maps a slot key to the id of the outfit painted into it. A multi-slot outfit therefore
	/// appears once per slot.
	/// </summary>
	public Dictionary<string, string> Clothing = new Dictionary<string, string>();

	private List<RestoreSlotData> m_slotsToRestore = new List<RestoreSlotData>();

	public CharacterTextureSet TextureSet => m_textureSet;

	public bool DisplayOnly
	{
		get;
		private set;
	}

	public CharacterBody(string in_bodyOutfitId, Spine.Skeleton skeleton, CharacterTextureSet textureSet, bool in_displayOnly, ClothingMode clothingMode)
	{
		m_textureSet = textureSet;
		m_skeleton = skeleton;
		m_clothingMode = clothingMode;
		OutfitData outfitData = OutfitBank.GetInstance().Outfits[in_bodyOutfitId];
		// Base outfit slots are painted only while the texture set is editable. A slot with an
		// empty image has its attachment cleared instead of painted.
		if (!m_textureSet.DisplayOnly)
		{
			foreach (KeyValuePair<string, OutfitData.Slot> slot in outfitData.Slots)
			{
				if (slot.Value.Image.Length > 0)
				{
					m_textureSet.OverwriteRegion(slot.Value.Attachment, slot.Value.Image);
				}
				else
				{
					m_skeleton.SetAttachment(slot.Value.Attachment, null);
				}
			}
		}
		// Slots the base outfit disables are hidden even for a display-only texture set.
		string[] slotsToDisable = outfitData.GetSlotsToDisable();
		for (int i = 0; i < slotsToDisable.Length; i++)
		{
			m_skeleton.SetAttachment(slotsToDisable[i], null);
		}
		if (in_displayOnly && !m_textureSet.DisplayOnly)
		{
			m_textureSet.ConvertToDisplayOnly();
		}
	}

	public OutfitData AddClothing(string in_clothing, bool preserveModesty = true, bool updateData = true)
	{
		// An outfit that already owns any slot is not added again, and the call returns null, as
		// it does for an unknown id.
		if (Clothing.ContainsValue(in_clothing))
		{
			return null;
		}
		if (!OutfitBank.GetInstance().Outfits.TryGetValue(in_clothing, out OutfitData outfit))
		{
			return null;
		}
		// Outfits in mutually exclusive categories are removed first, without a modesty check, so
		// a replacement does not trigger a default item.
		OutfitCategory[] mutuallyExclusiveCategories = OutfitBank.GetMutuallyExclusiveCategories(outfit.GetCategory());
		for (int i = 0; i < mutuallyExclusiveCategories.Length; i++)
		{
			RemoveClothingInCategory(mutuallyExclusiveCategories[i]);
		}
		string[] slotsToDisable = outfit.GetSlotsToDisable();
		// The current attachments are captured before being cleared, so the saved array holds what
		// was visible before this outfit.
		if (slotsToDisable.Length > 0)
		{
			RestoreSlotData restoreSlotData = new RestoreSlotData();
			restoreSlotData.m_outfit = outfit;
			restoreSlotData.m_attachments = new Spine.Attachment[slotsToDisable.Length];
			for (int j = 0; j < slotsToDisable.Length; j++)
			{
				restoreSlotData.m_attachments[j] = m_skeleton.FindSlot(slotsToDisable[j]).Attachment;
				m_skeleton.SetAttachment(slotsToDisable[j], null);
			}
			m_slotsToRestore.Add(restoreSlotData);
		}
		foreach (KeyValuePair<string, OutfitData.Slot> slot in outfit.Slots)
		{
			m_textureSet.OverwriteRegion(slot.Value.Attachment, slot.Value.Image);
			if (updateData)
			{
				// With updateData false the outfit is painted but not recorded in Clothing, so
				// CreateData and the modesty check do not see it.
				DictionaryUtils.AddOrUpdate(Clothing, slot.Key, in_clothing);
			}
		}
		if (preserveModesty)
		{
			// The default items are added with preserveModesty false, which keeps
			// TryPreserveModesty from calling itself again.
			TryPreserveModesty();
		}
		return outfit;
	}

	public bool RemoveClothing(string in_clothing)
	{
		if (!Clothing.ContainsValue(in_clothing))
		{
			return false;
		}
		if (!OutfitBank.GetInstance().Outfits.TryGetValue(in_clothing, out OutfitData outfit))
		{
			return false;
		}
		RemoveClothingInternal(outfit);
		TryPreserveModesty();
		return true;
	}

	private void RemoveClothingInternal(OutfitData outfit)
	{
		foreach (KeyValuePair<string, OutfitData.Slot> slot in outfit.Slots)
		{
			// Removed slots are painted with fully transparent colour rather than the base outfit
			// image.
			m_textureSet.OverwriteRegion(slot.Value.Attachment, k_clearColour);
			Clothing.Remove(slot.Key);
		}
		int restoreIndex = m_slotsToRestore.FindIndex((RestoreSlotData restoreData) => restoreData.m_outfit == outfit);
		if (restoreIndex >= 0)
		{
			RestoreSlotData restoreSlotData = m_slotsToRestore[restoreIndex];
			string[] slotsToDisable = outfit.GetSlotsToDisable();
			for (int i = 0; i < restoreSlotData.m_attachments.Length; i++)
			{
				// Saved attachments are restored by index into the outfit's current disable list,
				// which must match the list used when they were saved.
				SpineUtils.SetAttachment(m_skeleton, slotsToDisable[i], restoreSlotData.m_attachments[i]);
			}
			m_slotsToRestore.RemoveAt(restoreIndex);
		}
	}

	private void TryPreserveModesty()
	{
		// For example, wearing only a skirt clears bit 2 but leaves bit 1 set, so the first TOP
		// outfit in the bank is added. With nothing recorded both bits remain set and both
		// defaults are added.
		uint modestyPreserveState = GetModestyPreserveState();
		if ((modestyPreserveState & k_toplessFlag) > 0)
		{
			AddClothing(OutfitBank.GetInstance().OutfitsByCategory[OutfitCategory.TOP][0], false);
		}
		if ((modestyPreserveState & k_bottomlessFlag) > 0)
		{
			AddClothing(OutfitBank.GetInstance().OutfitsByCategory[OutfitCategory.SHORTS][0], false);
		}
	}

	public uint GetModestyPreserveState()
	{
		// All bits start set, and each recorded outfit clears the flags it covers. TOP clears 1,
		// lower garments clear 2, DRESS_LONG clears both, and other categories and unknown ids
		// change nothing.
		uint modestyState = uint.MaxValue;
		foreach (KeyValuePair<string, string> slotOutfit in Clothing)
		{
			if (!string.IsNullOrEmpty(slotOutfit.Value) && OutfitBank.GetInstance().Outfits.TryGetValue(slotOutfit.Value, out OutfitData outfit))
			{
				switch (outfit.GetCategory())
				{
				case OutfitCategory.TOP:
					modestyState &= 0xFFFFFFFEu;
					break;
				case OutfitCategory.DRESS_LONG:
					modestyState &= 0xFFFFFFFEu;
					modestyState &= 0xFFFFFFFDu;
					break;
				case OutfitCategory.SHORTS:
				case OutfitCategory.SKIRT:
				case OutfitCategory.TROUSERS:
					modestyState &= 0xFFFFFFFDu;
					break;
				}
			}
		}
		return modestyState;
	}

	public bool RemoveClothingInCategory(OutfitCategory in_category)
	{
		// Matches are collected first because RemoveClothingInternal removes Clothing entries,
		// which cannot happen while enumerating. A multi-slot outfit is listed once per slot, and
		// its later passes find no saved slots left to restore.
		List<OutfitData> outfitsToRemove = new List<OutfitData>(5);
		foreach (KeyValuePair<string, string> slotOutfit in Clothing)
		{
			if (!string.IsNullOrEmpty(slotOutfit.Value) && OutfitBank.GetInstance().Outfits.TryGetValue(slotOutfit.Value, out OutfitData outfit) && outfit.GetCategory() == in_category)
			{
				outfitsToRemove.Add(outfit);
			}
		}
		for (int i = 0; i < outfitsToRemove.Count; i++)
		{
			RemoveClothingInternal(outfitsToRemove[i]);
		}
		return outfitsToRemove.Count > 0;
	}

	public void ConvertToDisplayOnly()
	{
		m_textureSet.ConvertToDisplayOnly();
		DisplayOnly = true;
	}

	public Data CreateData()
	{
		Data data = new Data();
		data.Clothing = new HashSet<string>();
		// The HashSet collapses an outfit spread over several slots into one id.
		foreach (KeyValuePair<string, string> slotOutfit in Clothing)
		{
			data.Clothing.Add(slotOutfit.Value);
		}
		return data;
	}

	public bool ApplyData(Data in_data)
	{
		// Robed mode ignores the saved clothing and adds only the robe outfit, unrecorded and
		// without modesty defaults, so CreateData for a robed body returns an empty set.
		if (m_clothingMode != ClothingMode.ROBED)
		{
			if (in_data != null && in_data.Clothing != null)
			{
				foreach (string outfitId in in_data.Clothing)
				{
					AddClothing(outfitId);
				}
			}
		}
		else
		{
			AddClothing("MakeupRobe", false, false);
		}
		// The texture set is applied once after all regions have been overwritten.
		m_textureSet.ForceApply();
		return true;
	}
}
