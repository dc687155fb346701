/*
 * Lazily creates one shared bank that merges two JSON assets, outfits and body parts, into one
 * key-to-data dictionary, then groups the keys by category. It also holds a fixed table of which
 * categories cannot be worn together.
 */
using UnityEngine;
using System.Collections.Generic;
using LordeRix;
using System.Linq;

public class OutfitBank
{
    public Dictionary<string, OutfitData> Outfits = new Dictionary<string, OutfitData>();
    public Dictionary<OutfitCategory, List<string>> OutfitsByCategory = new Dictionary<OutfitCategory, List<string>>();

    private const string k_outfitBankFilePath = "Outfits/OutfitBank";
    private const string k_bodyPartBankFilePath = "Outfits/BodyPartBank";

    private static OutfitBank s_instance;

    public static OutfitBank GetInstance()
    {
        if(s_instance == null)
        {
            s_instance = new OutfitBank();
            s_instance.Load();
        }
        return s_instance;
    }

    /// <summary>
    /// Indexed by the enum's integer value, so the rows must follow OutfitCategory's declaration
    /// order, ending with an empty row for COUNT. Each row starts with its own category; for
    /// example, TOP excludes TOP and DRESS_LONG.
    /// </summary>
    static readonly OutfitCategory[][] k_exclusions =
    {
            new OutfitCategory[] { OutfitCategory.BODY }, // body
            new OutfitCategory[] { OutfitCategory.TOP, OutfitCategory.DRESS_LONG }, // top
            new OutfitCategory[] { OutfitCategory.DRESS_LONG, OutfitCategory.TOP, OutfitCategory.TROUSERS, OutfitCategory.SKIRT, OutfitCategory.SHORTS }, // bottom+
            new OutfitCategory[] { OutfitCategory.TROUSERS, OutfitCategory.DRESS_LONG, OutfitCategory.SKIRT, OutfitCategory.SHORTS }, // bottom
            new OutfitCategory[] { OutfitCategory.SKIRT, OutfitCategory.DRESS_LONG, OutfitCategory.TROUSERS, OutfitCategory.SHORTS },  // bottom
            new OutfitCategory[] { OutfitCategory.SHORTS, OutfitCategory.DRESS_LONG, OutfitCategory.TROUSERS, OutfitCategory.SKIRT },  // bottom
            new OutfitCategory[] { OutfitCategory.SHOES, OutfitCategory.BOOTS },  // shoes
            new OutfitCategory[] { OutfitCategory.BOOTS, OutfitCategory.SHOES },  // shoes
            new OutfitCategory[] { OutfitCategory.SOCKS }, // socks
            new OutfitCategory[] { OutfitCategory.NECKLACES }, // necklaces
            new OutfitCategory[] { OutfitCategory.EARRINGS }, // earrings
            new OutfitCategory[] { } //COUNT
    };

    public static OutfitCategory[] GetMutuallyExclusiveCategories(OutfitCategory in_category)
    {
        // A category outside the table's range throws IndexOutOfRangeException.
        return k_exclusions[(int)in_category];
    }

    public bool Load()
    {
        var outfitDict = LordeRix.JsonUtils.ParseJsonFileFromAsset<Dictionary<string, OutfitData>>(k_outfitBankFilePath);
        var bodyPartDict = LordeRix.JsonUtils.ParseJsonFileFromAsset<Dictionary<string, OutfitData>>(k_bodyPartBankFilePath);
        // ToDictionary throws ArgumentException if a key appears in both assets, so keys must be
        // unique across the two.
        Outfits = outfitDict.Concat(bodyPartDict).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        CreateOutfitsByCategoryDictionary();

        // Returns true whenever it finishes.
        return true;
    }

    void CreateOutfitsByCategoryDictionary()
    {
        // Cleared before regrouping; category text that matches no enum name is grouped under
        // COUNT.
        OutfitsByCategory.Clear();
        foreach (var kvp in Outfits)
        {
            OutfitCategory category = kvp.Value.GetCategory();

            List<string> container = null;
            if (!OutfitsByCategory.ContainsKey(category))
            {
                container = new List<string>();
                OutfitsByCategory.Add(category, container);
            }
            else
            {
                container = OutfitsByCategory[category];
            }

            container.Add(kvp.Key);
        }
    }
}
