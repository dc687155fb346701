/*
 * Maps a device language code, plus a region code where it matters, to the name of a
 * SupportedLanguages member, which serves as the language key. BuildLanguageKey looks the language
 * code up in a table of delegates and calls the match with the region, falling back to English for
 * unknown codes.
 */
using System.Collections.Generic;

public static class LocalisationLanguages
{
    /// <summary>
    /// Receives the region code and returns an enum name as a string; only the Portuguese entry
    /// reads the region.
    /// </summary>
    public delegate string LanguageDelegate (string in_regionIdentifier);

    public enum SupportedLanguages
    {
        English,
        UnitedKingdom,
        Australian,
        UnitedStates,
        French,
        German,
        Italian,
        Spanish,
        LatAmSpanish,
        BrPortuguese,
        Korean,
        Japanese,
        ChineseSimplified,
        Russian,
        Hungarian,
        Danish,
        Dutch,
        Polish,
        Norwegian,
        Swedish,
        Portuguese
    }

    /// <summary>
    /// Keys match exactly and case-sensitively, so "FR" misses and falls back to English. Several
    /// codes share one language: "kr" and "ko" both give Korean, and "nn", "no" and "nb" give
    /// Norwegian. The English-variant enum members are never produced, since "en" yields "English"
    /// for any region.
    /// </summary>
    public static readonly Dictionary<string, LanguageDelegate> k_supportedLanguages = new Dictionary<string, LanguageDelegate>
   {
       { "en", (string region) => SupportedLanguages.English.ToString()},
       { "fr", (string region) => SupportedLanguages.French.ToString()},
       { "de", (string region) => SupportedLanguages.German.ToString()},
       { "it", (string region) => SupportedLanguages.Italian.ToString()},
       { "es", (string region) => SupportedLanguages.Spanish.ToString()},
       { "pt", (string region) =>
                {
                    // Exact match only: ("pt", "BR") gives "BrPortuguese", while ("pt", "br") or
                    // ("pt", "PT") gives "Portuguese".
                    if (region == "BR")
                    {
                        return SupportedLanguages.BrPortuguese.ToString();
                    }
                    else
                    {
                        return SupportedLanguages.Portuguese.ToString();
                    }
                }},
       { "kr", (string region) => SupportedLanguages.Korean.ToString()},
       { "ko", (string region) => SupportedLanguages.Korean.ToString()},
       { "ja", (string region) => SupportedLanguages.Japanese.ToString()},
       { "cn", (string region) => SupportedLanguages.ChineseSimplified.ToString()},
       { "zh", (string region) => SupportedLanguages.ChineseSimplified.ToString()},
       { "ru", (string region) => SupportedLanguages.Russian.ToString()},
       { "hu", (string region) => SupportedLanguages.Hungarian.ToString()},
       { "da", (string region) => SupportedLanguages.Danish.ToString()},
       { "nl", (string region) => SupportedLanguages.Dutch.ToString()},
       { "pl", (string region) => SupportedLanguages.Polish.ToString()},
       { "nn", (string region) => SupportedLanguages.Norwegian.ToString()},
       { "no", (string region) => SupportedLanguages.Norwegian.ToString()},
       { "nb", (string region) => SupportedLanguages.Norwegian.ToString()},
       { "sv", (string region) => SupportedLanguages.Swedish.ToString()}
   };

    public static string BuildLanguageKey(string in_languageIdentifier, string in_regionIdentifier)
    {
        string languageKey = string.Empty;
        // A null language code makes ContainsKey throw rather than fall back.
        if (k_supportedLanguages.ContainsKey(in_languageIdentifier))
        {
            languageKey = k_supportedLanguages[in_languageIdentifier](in_regionIdentifier).ToString();
        }
        else
        {
            languageKey = SupportedLanguages.English.ToString();
        }

        return languageKey;
    }
}
