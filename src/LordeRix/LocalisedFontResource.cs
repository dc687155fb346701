using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The fonts of one language, by font key. Each font's assets load on first use.
    /// </summary>
    public class LocalisedFontResource
    {
        /// <summary>
        /// One font set entry, as read from the font set data file: the resource paths (no
        /// extension) of the TextMeshPro font asset and of its material.
        /// </summary>
        public class Entry
        {
            public string Font;
            public string Material;
        }

        /// <summary>
        /// An empty font set.
        /// </summary>
        public LocalisedFontResource()
        {
            m_entries = new Dictionary<string, Entry>();
        }

        public LocalisedFontResource(Dictionary<string, Entry> in_entries)
            : this()
        {
            if (in_entries != null)
            {
                m_entries = in_entries;
            }
        }

        /// <summary>
        /// Returns the font for in_key. A key the set does not hold gives a font with no asset and
        /// no material, never null.
        /// </summary>
        public LocalisedFont GetFont(string in_key)
        {
            LocalisedFont font;
            if (in_key == null)
            {
                in_key = string.Empty;
            }
            if (m_fonts.TryGetValue(in_key, out font))
            {
                return font;
            }

            Entry entry;
            if (m_entries.TryGetValue(in_key, out entry) && entry != null)
            {
                TMP_FontAsset fontAsset = string.IsNullOrEmpty(entry.Font) ? null : AssetBundleService.LoadResource<TMP_FontAsset>(entry.Font, k_fontAssetFileExtension);
                Material material = string.IsNullOrEmpty(entry.Material) ? null : AssetBundleService.LoadResource<Material>(entry.Material, k_materialFileExtension);
                font = new LocalisedFont(fontAsset, material);
            }
            else
            {
                font = new LocalisedFont(null, null);
            }

            m_fonts.Add(in_key, font);
            return font;
        }

        private const string k_fontAssetFileExtension = ".asset";
        private const string k_materialFileExtension = ".mat";

        private Dictionary<string, Entry> m_entries;
        private Dictionary<string, LocalisedFont> m_fonts = new Dictionary<string, LocalisedFont>();
    }

    /// <summary>
    /// A TextMeshPro font asset and the material to draw it with.
    /// </summary>
    public class LocalisedFont
    {
        public LocalisedFont(TMP_FontAsset in_fontAsset, Material in_material)
        {
            m_fontAsset = in_fontAsset;
            m_material = in_material;
        }

        public TMP_FontAsset GetTMPFontAsset()
        {
            return m_fontAsset;
        }

        public Material GetMaterial()
        {
            return m_material;
        }

        private TMP_FontAsset m_fontAsset;
        private Material m_material;
    }
}
