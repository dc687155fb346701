using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// Loads resources that come in tagged variants: by resource level (the ResourceTag of
    /// ResourceLevelSettings, e.g. "High") or by language (e.g. "English"). A tag is a folder in
    /// front of the file name: "Text/MasterText" in English is "Text/English/MasterText". The
    /// tagged variants are tried first, then the untagged path. UI atlases are cached per scene until the scene
    /// unloads, or for good once moved to global; localised text and fonts are cached per path
    /// until their cache is cleared.
    /// </summary>
    public class TaggedResourceLoadService : Service
    {
        public TaggedResourceLoadService()
        {
        }

        public override void OnUnregister()
        {
            m_atlases.Clear();
            m_atlasScenes.Clear();
            m_globalAtlases.Clear();
            ClearLocalisedTextCache();
            ClearLocalisedFontCache();
        }

        /// <summary>
        /// Returns the atlas, loading it for in_sceneName if it is not loaded yet. An atlas that is
        /// not global belongs to the scene that asked for it last.
        /// </summary>
        public UIAtlasResource LoadUIAtlas(string in_atlas, string in_sceneName)
        {
            UIAtlasResource atlas;
            if (!m_atlases.TryGetValue(in_atlas, out atlas))
            {
                string path = k_uiAtlasFolder + in_atlas;
                atlas = new UIAtlasResource(in_atlas, BuildCandidatePaths(path, ResourceLevelSettings.GetInstance().ResourceTag));
                m_atlases.Add(in_atlas, atlas);
            }

            if (!m_globalAtlases.Contains(in_atlas))
            {
                m_atlasScenes[in_atlas] = in_sceneName;
            }
            return atlas;
        }

        /// <summary>
        /// Keeps the atlas loaded across scenes from now on.
        /// </summary>
        public void MoveUIAtlasToGlobal(string in_atlas)
        {
            m_globalAtlases.Add(in_atlas);
            m_atlasScenes.Remove(in_atlas);
        }

        /// <summary>
        /// Drops the atlases that belong to in_sceneName.
        /// </summary>
        public void UnloadSceneAtlasResources(string in_sceneName)
        {
            List<string> toUnload = new List<string>();
            foreach (KeyValuePair<string, string> atlasScene in m_atlasScenes)
            {
                if (atlasScene.Value == in_sceneName)
                {
                    toUnload.Add(atlasScene.Key);
                }
            }

            for (int i = 0; i < toUnload.Count; ++i)
            {
                m_atlasScenes.Remove(toUnload[i]);
                m_atlases.Remove(toUnload[i]);
            }
        }

        /// <summary>
        /// Loads the text table at in_path in the current language: a JSON object of text key to
        /// text. A missing table gives an empty one.
        /// </summary>
        public LocalisedTextResource LoadLocalisedText(string in_path)
        {
            LocalisedTextResource textResource;
            if (m_textCache.TryGetValue(in_path, out textResource))
            {
                return textResource;
            }

            Dictionary<string, string> text = LoadLocalisedJson<Dictionary<string, string>>(in_path);
            textResource = (text != null) ? new LocalisedTextResource(text) : new LocalisedTextResource();
            m_textCache.Add(in_path, textResource);
            return textResource;
        }

        /// <summary>
        /// Loads the font set at in_path in the current language: a JSON object of font key to
        /// { "Font": font asset path, "Material": material path }. A missing set gives an empty
        /// one.
        /// </summary>
        public LocalisedFontResource LoadLocalisedFont(string in_path)
        {
            LocalisedFontResource fontResource;
            if (m_fontCache.TryGetValue(in_path, out fontResource))
            {
                return fontResource;
            }

            fontResource = new LocalisedFontResource(LoadLocalisedJson<Dictionary<string, LocalisedFontResource.Entry>>(in_path));
            m_fontCache.Add(in_path, fontResource);
            return fontResource;
        }

        public void ClearLocalisedTextCache()
        {
            m_textCache.Clear();
        }

        public void ClearLocalisedFontCache()
        {
            m_fontCache.Clear();
        }

        /// <summary>
        /// Loads a resource that this service does not keep: the caller owns it and unloads it.
        /// Looks for the current language's variant, the default language's, the resource level's,
        /// then the plain path. Returns null when nothing loads.
        /// </summary>
        public T LoadUnmanagedResource<T>(string in_path, string in_fileExtension) where T : UnityEngine.Object
        {
            ResourceLevelSettings settings = ResourceLevelSettings.GetInstance();
            string[] candidates = BuildCandidatePaths(in_path, settings.Language, ExtendedTaggedResources.k_defaultLanguageTag, settings.ResourceTag);
            for (int i = 0; i < candidates.Length; ++i)
            {
                T resource = AssetBundleService.LoadResource<T>(candidates[i], in_fileExtension);
                if (IsLoaded(resource))
                {
                    return resource;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the JSON text asset at in_path in the current language, falling back to the
        /// default language and then the untagged path. Returns default(T) when none loads.
        /// </summary>
        private T LoadLocalisedJson<T>(string in_path)
        {
            string[] candidates = BuildCandidatePaths(in_path, ResourceLevelSettings.GetInstance().Language, ExtendedTaggedResources.k_defaultLanguageTag);
            for (int i = 0; i < candidates.Length; ++i)
            {
                TextAsset textAsset = AssetBundleService.LoadResource<TextAsset>(candidates[i], k_jsonFileExtension);
                if (IsLoaded(textAsset))
                {
                    try
                    {
                        return JsonMapper.ToObject<T>(textAsset.text);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("TaggedResourceLoadService: cannot parse " + candidates[i] + ": " + e.Message);
                    }
                }
            }

            Debug.LogError("TaggedResourceLoadService: no localised data at " + in_path);
            return default(T);
        }

        /// <summary>
        /// The path with each non-empty tag in front of its file name, in the given order and
        /// without repeats, then the path itself.
        /// </summary>
        private static string[] BuildCandidatePaths(string in_path, params string[] in_tags)
        {
            int split = in_path.LastIndexOf('/') + 1;
            List<string> candidates = new List<string>();
            for (int i = 0; i < in_tags.Length; ++i)
            {
                if (!string.IsNullOrEmpty(in_tags[i]))
                {
                    string taggedPath = in_path.Substring(0, split) + in_tags[i] + "/" + in_path.Substring(split);
                    if (!candidates.Contains(taggedPath))
                    {
                        candidates.Add(taggedPath);
                    }
                }
            }
            candidates.Add(in_path);
            return candidates.ToArray();
        }

        /// <summary>
        /// A text asset without text counts as not loaded.
        /// </summary>
        private static bool IsLoaded(UnityEngine.Object in_resource)
        {
            if (in_resource == null)
            {
                return false;
            }
            TextAsset textAsset = in_resource as TextAsset;
            return textAsset == null || !string.IsNullOrEmpty(textAsset.text);
        }

        private const string k_uiAtlasFolder = "UIAtlas/";
        private const string k_jsonFileExtension = ".json";

        private Dictionary<string, UIAtlasResource> m_atlases = new Dictionary<string, UIAtlasResource>();
        private Dictionary<string, string> m_atlasScenes = new Dictionary<string, string>();
        private HashSet<string> m_globalAtlases = new HashSet<string>();
        private Dictionary<string, LocalisedTextResource> m_textCache = new Dictionary<string, LocalisedTextResource>();
        private Dictionary<string, LocalisedFontResource> m_fontCache = new Dictionary<string, LocalisedFontResource>();
    }
}
