using System.Collections.Generic;
using LordeRix;
using UnityEngine;

/// <summary>
/// The make-up of one character avatar, the twin of CharacterNails and CharacterBody. Painted
/// make-up is kept in a saved texture with one region per area (the saving regions); the painting
/// activities read from a working texture (read regions 1 and 2) and show their strokes on the
/// character's own atlas (the display regions). Items put on by texture swap (contact lenses) are
/// kept by id in Data.
/// </summary>
public class CharacterMakeUp
{
    /// <summary>
    /// Values double as indices into k_regionSlots and the region arrays.
    /// </summary>
    public enum Regions
    {
        EYEBROW_LEFT,
        EYEBROW_RIGHT,
        EYELASH_LEFT,
        EYELASH_RIGHT,
        EYELID_LEFT,
        EYELID_RIGHT,
        EYELINER_BASE_LEFT,
        EYELINER_BASE_RIGHT,
        EYELINER_LEFT,
        EYELINER_RIGHT,
        EYESHADOW_LEFT,
        EYESHADOW_RIGHT,
        LIP_TOP,
        LIP_BOTTOM,
        COUNT
    }

    public class Data
    {
        /// <summary>
        /// Ids (MakeUpBank keys) of the items put on by texture swap.
        /// </summary>
        public HashSet<string> MakeUp;
    }

    /// <summary>
    /// The skeleton slot that shows each region, as the painting activities name them.
    /// </summary>
    private static readonly string[] k_regionSlots = new string[(int)Regions.COUNT]
    {
        "eyebrow_left", "eyebrow_right",
        "eyelash_left", "eyelash_right",
        "makeup/eyelid_left", "makeup/eyelid_right",
        "eyeliner_left_base", "eyeliner_right_base",
        "makeup/eyeliner_left", "makeup/eyeliner_right",
        "makeup/eyeshadow_left", "makeup/eyeshadow_right",
        "lip_top", "lip_bottom"
    };

    /// <summary>
    /// Size of a region whose slot has no region in the character's atlas (no atlas data).
    /// </summary>
    private const int k_defaultRegionSize = 128;

    private const string k_patternPathPrefix = "CharacterTextures/makeup/";

    private static int m_nextSerial = 0;
    private int m_serial;
    private Character m_character;
    private CharacterTextureSet m_textureSet;
    private Data m_data = new Data { MakeUp = new HashSet<string>() };

    private CustomisableTexture m_persistentTexture; // The saving regions; written by SaveTexture.
    private CustomisableTexture m_readTexture; // Read regions 1 and 2, and display regions the atlas lacks.
    private TextureRegion[] m_savingRegions = new TextureRegion[(int)Regions.COUNT];
    private TextureRegion[] m_readRegions1 = new TextureRegion[(int)Regions.COUNT];
    private TextureRegion[] m_readRegions2 = new TextureRegion[(int)Regions.COUNT];
    private TextureRegion[] m_displayRegions = new TextureRegion[(int)Regions.COUNT];

    /// <summary>
    /// Each region's size is that of its slot's region in the character's atlas. The saving
    /// texture lays the regions side by side; the working texture has three such rows (read 1,
    /// read 2, stand-in display). Every region here counts y from the top (spine), as the atlas
    /// does.
    /// </summary>
    public CharacterMakeUp(Character in_character, CharacterTextureSet in_textureSet)
    {
        m_serial = m_nextSerial++;
        m_character = in_character;
        m_textureSet = in_textureSet;

        int[] offsets = new int[(int)Regions.COUNT];
        int totalWidth = 0;
        int maxHeight = 1;
        for (int i = 0; i < (int)Regions.COUNT; i++)
        {
            m_displayRegions[i] = m_textureSet.FindRegion(k_regionSlots[i]);
            offsets[i] = totalWidth;
            totalWidth += RegionWidth(i);
            maxHeight = Mathf.Max(maxHeight, RegionHeight(i));
        }

        // A read-only (brand default) character has no save file, so its texture gets a label of
        // its own rather than the shared empty name.
        string persistentName = null;
        string label = "MakeUp_" + GetLabelForReference();
        if (!m_character.IsReadOnly())
        {
            persistentName = Character.GetMakeUpTexturePersistenceFileName(m_character) + ".png";
            label = persistentName;
        }
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        Color32 clear = new Color32(0, 0, 0, 0);
        m_persistentTexture = ctService.CreateOrLoadCustomisableTexture(GetLabelForReference(), totalWidth, maxHeight, label, persistentName, clear);
        m_readTexture = ctService.CreateOrLoadCustomisableTexture(GetLabelForReference(), totalWidth, maxHeight * 3, "MakeUpRead_" + GetLabelForReference(), null, clear);

        for (int i = 0; i < (int)Regions.COUNT; i++)
        {
            string name = ((Regions)i).ToString();
            m_savingRegions[i] = m_persistentTexture.CreateOrGetRegion(offsets[i], 0, RegionWidth(i), RegionHeight(i), name, false);
            m_readRegions1[i] = m_readTexture.CreateRegion(offsets[i], 0, RegionWidth(i), RegionHeight(i), "Read1_" + name, false);
            m_readRegions2[i] = m_readTexture.CreateRegion(offsets[i], maxHeight, RegionWidth(i), RegionHeight(i), "Read2_" + name, false);
            if (m_displayRegions[i] == null)
            {
                m_displayRegions[i] = m_readTexture.CreateRegion(offsets[i], maxHeight * 2, RegionWidth(i), RegionHeight(i), "Display_" + name, false);
            }
            m_savingRegions[i].spine = true;
            m_readRegions1[i].spine = true;
            m_readRegions2[i].spine = true;
            m_displayRegions[i].spine = true;
        }
    }

    private int RegionWidth(int in_region)
    {
        return m_displayRegions[in_region] != null ? m_displayRegions[in_region].w : k_defaultRegionSize;
    }

    private int RegionHeight(int in_region)
    {
        return m_displayRegions[in_region] != null ? m_displayRegions[in_region].h : k_defaultRegionSize;
    }

    private string GetLabelForReference()
    {
        return "CharacterMakeUp" + m_serial;
    }

    #region Data

    /// <summary>
    /// The ids are copied, so the returned Data never changes with this make-up.
    /// </summary>
    public Data CreateData()
    {
        return new Data { MakeUp = new HashSet<string>(m_data.MakeUp) };
    }

    /// <summary>
    /// Puts on every item of in_data (null puts on nothing), then uploads the atlas once.
    /// </summary>
    public bool ApplyData(Data in_data)
    {
        m_data.MakeUp.Clear();
        if (in_data != null && in_data.MakeUp != null)
        {
            foreach (string item in in_data.MakeUp)
            {
                AddMakeUp(item);
            }
        }
        m_textureSet.ForceApply();
        return true;
    }

    /// <summary>
    /// Writes the item's images into its slots and records its id, replacing any item of the same
    /// category. Returns null, changing nothing, for an item already on or not in MakeUpBank.
    /// </summary>
    public MakeUpData AddMakeUp(string in_itemId)
    {
        Dictionary<string, MakeUpData> bank = MakeUpBank.GetInstance().MakeUp;
        MakeUpData data;
        if (m_data.MakeUp.Contains(in_itemId) || !bank.TryGetValue(in_itemId, out data))
        {
            return null;
        }
        MakeUpCategory category = data.GetCategory();
        m_data.MakeUp.RemoveWhere(id => bank.ContainsKey(id) && bank[id].GetCategory() == category);
        foreach (KeyValuePair<string, MakeUpData.Slot> slot in data.Slots)
        {
            m_textureSet.OverwriteRegion(slot.Value.Attachment, slot.Value.Image);
        }
        m_data.MakeUp.Add(in_itemId);
        return data;
    }

    #endregion

    #region Textures

    /// <summary>
    /// Shows the saved make-up: each saving region is copied onto its display region. Does nothing
    /// when no make-up was saved.
    /// </summary>
    public void ApplyLoadedTexture()
    {
        if (m_persistentTexture == null || m_persistentTexture.Instantiation != CustomisableTexture.InstantiationType.PERSISTENT)
        {
            return;
        }
        for (int i = 0; i < (int)Regions.COUNT; i++)
        {
            TextureRegion saving = m_savingRegions[i];
            TextureRegion display = m_displayRegions[i];
            saving.PrepareDefaultWorkRegion();
            // BlitArray takes texture rows, which count from the bottom.
            display.BlitArray(saving.GetWorkArray(), display.x, display.TexHeight - display.y - display.h, display.w, display.h);
            saving.DiscardWorkArray();
        }
        m_textureSet.ForceApply();
    }

    /// <summary>
    /// Serialises the saving regions to the character's make-up file.
    /// </summary>
    public void SaveTexture()
    {
        if (m_persistentTexture != null)
        {
            m_persistentTexture.SavePersistentTexture();
        }
    }

    public void AddReferenceToTextures(string in_label)
    {
        if (m_persistentTexture != null)
        {
            GlobalDirector.Service<CustomisableTextureService>().AddTextureReference(m_persistentTexture, in_label);
        }
    }

    public void ReduceTextures()
    {
        if (m_persistentTexture != null)
        {
            m_persistentTexture.ConvertToHalfSizeReadOnly();
        }
    }

    /// <summary>
    /// Releases the saved and working textures. What the display regions show stays; the other
    /// regions must not be used after this.
    /// </summary>
    public void UnloadTextures()
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        ctService.RemoveTextureReference(m_persistentTexture, GetLabelForReference());
        ctService.RemoveTextureReference(m_readTexture, GetLabelForReference());
        m_persistentTexture = null;
        m_readTexture = null;
    }

    public TextureRegion GetDisplayRegion(Regions in_region)
    {
        return in_region == Regions.COUNT ? null : m_displayRegions[(int)in_region];
    }

    public TextureRegion GetReadRegion1(Regions in_region)
    {
        return in_region == Regions.COUNT ? null : m_readRegions1[(int)in_region];
    }

    public TextureRegion GetReadRegion2(Regions in_region)
    {
        return in_region == Regions.COUNT ? null : m_readRegions2[(int)in_region];
    }

    public TextureRegion GetSavingRegion(Regions in_region)
    {
        return in_region == Regions.COUNT ? null : m_savingRegions[(int)in_region];
    }

    #endregion

    #region Names

    /// <summary>
    /// The character's luminance pattern for a region, e.g.
    /// "CharacterTextures/makeup/ari_lip_top.bytes".
    /// </summary>
    public static string GetPatternPath(Regions in_region, string in_charName)
    {
        return k_patternPathPrefix + in_charName + "_" + in_region.ToString().ToLowerInvariant() + ".bytes";
    }

    /// <summary>
    /// The MakeUpBank palette of the character's own eyelashes (what the eraser brings back).
    /// </summary>
    public static string GetEyelashName(Characters in_character)
    {
        return "Eyelashes_" + in_character.CharacterToName();
    }

    /// <summary>
    /// The MakeUpBank palette of the character's own eyeliner base layer.
    /// </summary>
    public static string GetBaseEyelinerName(Characters in_character)
    {
        return "EyelinerBase_" + in_character.CharacterToName();
    }

    /// <summary>
    /// The ColourGradientBank gradient of the character's own lips (the lipstick eraser).
    /// </summary>
    public static string GetLipGradientName(Characters in_character)
    {
        return "Lips_" + in_character.CharacterToName();
    }

    /// <summary>
    /// The ColourGradientBank gradient of the character's own eyebrows (the eyebrow eraser).
    /// </summary>
    public static string GetBrowGradientName(Characters in_character)
    {
        return "Brows_" + in_character.CharacterToName();
    }

    /// <summary>
    /// The ColourGradientBank gradient of the character's bare eyelids (the eyelid eraser).
    /// </summary>
    public static string GetLidEraserGradientName(Characters in_character)
    {
        return "Lids_" + in_character.CharacterToName();
    }

    #endregion
}
