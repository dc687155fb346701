/*
 * Lazily builds one shared instance that, on first request, loads two JSON assets: a map from part
 * name to its slot names, and a map from character name to a string-to-string table. Lookups
 * return null for unknown keys. GetPartList copies the part keys into a new array, so changing
 * that array does not affect the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using LordeRix;

public class HandMetaData
{
    public Dictionary<string, Part> Parts = new Dictionary<string, Part>();
    public Dictionary<string, Dictionary<string, string>> Characters = new Dictionary<string, Dictionary<string, string>>();

    public class Part
    {
        public string[] Slots;
    }

    private const string k_partsFilePath = "Nails/HandParts";
    private const string k_charactersFilePath = "Characters/CharacterHands";

    private static HandMetaData s_instance;

    /// <summary>
    /// Load runs once, before the first caller gets the instance; later calls return the same
    /// object without reloading.
    /// </summary>
    public static HandMetaData GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new HandMetaData();
            s_instance.Load();
        }
        return s_instance;
    }

    void Load()
    {
        // Replaces the empty dictionaries from the field initialisers with the parsed ones.
        Parts = LordeRix.JsonUtils.ParseJsonFileFromAsset<Dictionary<string, Part>>(k_partsFilePath);
        this.Characters = LordeRix.JsonUtils.ParseJsonFileFromAsset<Dictionary<string, Dictionary<string, string>>>(k_charactersFilePath);
    }

    public Dictionary<string, string> GetCharacterData(string in_character)
    {
        if(Characters.ContainsKey(in_character))
        {
            return Characters[in_character];
        }
        return null;
    }

    public string[] GetPartList()
    {
        var keys = Parts.Keys;
        // Sized from the key count so CopyTo fills it exactly; the order follows the dictionary's
        // enumeration.
        string[] dict = new string[keys.Count];
        keys.CopyTo(dict, 0);
        return dict;
    }

    public Part GetPartData(string in_part)
    {
        if(Parts.ContainsKey(in_part))
        {
            return Parts[in_part];
        }
        return null;
    }
}
