/*
 * Holds the current language key and the localised text and font sets for it. The constructor
 * takes the key from the device locale and starts with empty resources; the real sets are loaded
 * once OnCompleteInitialisation has fetched the resource service, and again on each
 * ChangeLanguage.
 */
using UnityEngine;

namespace LordeRix
{
    public class LocalisationService : Service
    {
        private const string k_filePrefix = "MasterText.";
        private string m_currentLanguageKey;
        private LocalisedTextResource m_localisedTextResource;
        private LocalisedFontResource m_localisedFontResource;
        private TaggedResourceLoadService m_resourceService;

        public LocalisationService()
        {
            string langIdentifier = PreciseLocale.GetLanguage();
            string regionIdentifier = PreciseLocale.GetRegion();

            // Only the key is built here, because loading needs the resource service, which is
            // fetched in OnCompleteInitialisation.
            SetLanguage(langIdentifier, regionIdentifier);
            m_localisedTextResource = new LocalisedTextResource();
            m_localisedFontResource = new LocalisedFontResource();
        }

        public override void OnCompleteInitialisation()
        {
            m_resourceService = m_ownerDirector.GetService<TaggedResourceLoadService>();
            LoadResource();
        }

        private void LoadResource()
        {
            // The language is passed to the resource settings and both caches are cleared before
            // loading, so the loads below are made for the new key rather than reusing entries
            // from the previous one.
            ResourceLevelSettings.GetInstance().SetLanguage(m_currentLanguageKey);
            m_resourceService.ClearLocalisedTextCache();
            m_resourceService.ClearLocalisedFontCache();
            m_localisedTextResource = m_resourceService.LoadLocalisedText(string.Format("{0}MasterText", "Text/"));
            m_localisedFontResource = m_resourceService.LoadLocalisedFont(string.Format("{0}FontSet", "Fonts/"));
        }

        private void SetLanguage(string in_languageIdentifier, string in_regionIdentifier)
        {
            m_currentLanguageKey = LocalisationLanguages.BuildLanguageKey(in_languageIdentifier, in_regionIdentifier);
        }

        public void ChangeLanguage(string in_languageIdentifier, string in_regionIdentifier)
        {
            SetLanguage(in_languageIdentifier, in_regionIdentifier);
            // Must not run before OnCompleteInitialisation, since LoadResource needs the resource
            // service.
            LoadResource();
        }

        public string GetLocalisedText(string in_key)
        {
            // Keys are matched upper-cased, so "title" and "TITLE" find the same entry; an unknown
            // key or an unloaded text set yields MISSING_TEXT.
            string checkedString = in_key.ToUpperInvariant();

            if (m_localisedTextResource.Text == null || !m_localisedTextResource.Text.ContainsKey(checkedString))
            {
                return "MISSING_TEXT";
            }

            return m_localisedTextResource.Text[checkedString];
        }

        public LocalisedFont GetLocalisedFont(string in_key)
        {
            LocalisedFont fontToGet = m_localisedFontResource.GetFont(in_key);
            return fontToGet;
        }

        public string GetLanguageKey()
        {
            return m_currentLanguageKey;
        }
    }
}
