/*
 * Lazily creates one shared bank that parses a JSON asset mapping nail keys to their data, then
 * indexes the keys by category. Each category list holds keys in the order the dictionary
 * enumerates them. Nails whose category text matches no enum name are grouped under COUNT.
 */
using UnityEngine;
using System.Collections.Generic;
using LordeRix;

public class NailsBank
{
    public Dictionary<string, NailsData> Nails = new Dictionary<string, NailsData>();
    public Dictionary<NailsCategory, List<string>> NailsByCategory = new Dictionary<NailsCategory, List<string>>();

    private const string k_bankFilePath = "Nails/NailsBank";

    private static NailsBank s_instance;

    public static NailsBank GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new NailsBank();
            s_instance.Load();
        }
        return s_instance;
    }

    void Load()
    {
        Nails = LordeRix.JsonUtils.ParseJsonFileFromAsset<Dictionary<string, NailsData>>(k_bankFilePath);
        CreateNailsByCategoryDictionary();
    }

    void CreateNailsByCategoryDictionary()
    {
        // Cleared first so that a rebuild does not append duplicate keys.
        NailsByCategory.Clear();
        foreach (var kvp in Nails)
        {
            NailsCategory category = kvp.Value.GetCategory();

            List<string> container = null;
            if (!NailsByCategory.ContainsKey(category))
            {
                container = new List<string>();
                NailsByCategory.Add(category, container);
            }
            else
            {
                container = NailsByCategory[category];
            }

            container.Add(kvp.Key);
        }
    }
}
