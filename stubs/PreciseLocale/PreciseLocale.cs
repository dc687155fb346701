// Stand-in for the Precise Locale plugin (global class PreciseLocale): the device's language and region, read from this machine's culture.
using System;
using System.Globalization;

/// <summary>
/// The device locale. Here it is the current culture of this machine; with no culture set (the
/// invariant culture) it is English, United States.
/// </summary>
public static class PreciseLocale
{
    private const string k_defaultLanguage = "en";
    private const string k_defaultRegion = "US";

    /// <summary>
    /// The two-letter ISO 639 language code, e.g. "en".
    /// </summary>
    public static string GetLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (string.IsNullOrEmpty(culture.Name))
        {
            return k_defaultLanguage;
        }
        return culture.TwoLetterISOLanguageName;
    }

    /// <summary>
    /// The two-letter ISO 3166 region code, e.g. "US"; empty when the culture names no region.
    /// </summary>
    public static string GetRegion()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (string.IsNullOrEmpty(culture.Name))
        {
            return k_defaultRegion;
        }
        if (culture.IsNeutralCulture)
        {
            return string.Empty;
        }
        try
        {
            return new RegionInfo(culture.Name).TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            return string.Empty;
        }
    }
}
