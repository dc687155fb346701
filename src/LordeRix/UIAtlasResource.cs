using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// A UI atlas: a resource folder of sprites, one per key. Sprites load on first use and stay
    /// cached as long as the atlas does.
    /// </summary>
    public class UIAtlasResource
    {
        /// <summary>
        /// in_folders are the atlas folders to look in, in order (the tagged ones first).
        /// </summary>
        public UIAtlasResource(string in_name, string[] in_folders)
        {
            m_name = in_name;
            m_folders = in_folders;
        }

        /// <summary>
        /// Returns the sprite named in_key, or null for an empty key or a sprite that does not
        /// load. The sprite carries the key as its name.
        /// </summary>
        public Sprite GetSprite(string in_key)
        {
            if (string.IsNullOrEmpty(in_key))
            {
                return null;
            }

            Sprite sprite;
            if (m_sprites.TryGetValue(in_key, out sprite))
            {
                return sprite;
            }

            for (int i = 0; i < m_folders.Length && sprite == null; ++i)
            {
                sprite = AssetBundleService.LoadResource<Sprite>(m_folders[i] + "/" + in_key, k_spriteFileExtension);
            }

            if (sprite != null)
            {
                sprite.name = in_key;
            }
            else
            {
                Debug.LogError("UIAtlasResource: no sprite " + in_key + " in atlas " + m_name);
            }

            m_sprites.Add(in_key, sprite);
            return sprite;
        }

        private const string k_spriteFileExtension = ".png";

        private string m_name;
        private string[] m_folders;
        private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();
    }
}
