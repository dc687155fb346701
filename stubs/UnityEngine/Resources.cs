// Stand-in for UnityEngine (Unity engine): Resources and TextAsset. Data files load from
// Engine.ResourcesPath; art and prefabs are not in the project, so other loads give blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary data file loaded as an asset.</summary>
    public class TextAsset : Object
    {
        private byte[] m_bytes = new byte[0];

        public string text
        {
            get
            {
                string l_text = Encoding.UTF8.GetString(m_bytes);
                return l_text.Length > 0 && l_text[0] == '\uFEFF' ? l_text.Substring(1) : l_text;
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        internal void SetBytes(byte[] in_bytes)
        {
            m_bytes = in_bytes ?? new byte[0];
        }
    }

    /// <summary>
    /// Loads assets by path. A TextAsset comes from the data file Engine.ResourcesPath/&lt;path&gt;.&lt;any
    /// extension&gt;. Anything else (and a missing data file) is a blank placeholder of the asked type:
    /// a prefab (a game object outside the scene, named after the path) for GameObject and
    /// component types (the host's prefab, with its component of that type where it has one), a
    /// blank texture, or a new empty object. The same path and type give the
    /// same asset until it is unloaded.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string l_path = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            string l_key = systemTypeInstance.FullName + "|" + l_path;
            Object l_asset;
            if (s_loaded.TryGetValue(l_key, out l_asset) && Object.IsAlive(l_asset))
            {
                return l_asset;
            }
            l_asset = Create(l_path, systemTypeInstance);
            s_loaded[l_key] = l_asset;
            return l_asset;
        }

        /// <summary>The data files in the folder as TextAssets; nothing for other types (there is no art to list).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> l_found = new List<T>();
            string l_folder = Path.Combine(Engine.ResourcesPath, (path ?? string.Empty).Trim('/'));
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(l_folder))
            {
                List<string> l_files = new List<string>(Directory.GetFiles(l_folder));
                l_files.Sort(StringComparer.Ordinal);
                foreach (string l_file in l_files)
                {
                    string l_relative = Path.Combine((path ?? string.Empty).Trim('/'), Path.GetFileNameWithoutExtension(l_file));
                    l_found.Add((T)Load(l_relative.Replace('\\', '/'), typeof(TextAsset)));
                }
            }
            return l_found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest l_request = new ResourceRequest();
            l_request.m_asset = Load<T>(path);
            return l_request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            List<string> l_keys = new List<string>();
            foreach (KeyValuePair<string, Object> l_pair in s_loaded)
            {
                if (ReferenceEquals(l_pair.Value, assetToUnload))
                {
                    l_keys.Add(l_pair.Key);
                }
            }
            foreach (string l_key in l_keys)
            {
                s_loaded.Remove(l_key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        internal static void ClearCache()
        {
            s_loaded.Clear();
        }

        private static Object Create(string in_path, Type in_type)
        {
            string l_name = in_path.Substring(in_path.LastIndexOf('/') + 1);
            byte[] l_data = ReadDataFile(in_path);
            if (in_type.IsAssignableFrom(typeof(TextAsset)) && (l_data != null || in_type == typeof(TextAsset)))
            {
                TextAsset l_text = new TextAsset();
                l_text.name = l_name;
                l_text.SetBytes(l_data);
                return l_text;
            }

            if (in_type == typeof(Object) || in_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(in_type))
            {
                GameObject l_prefab = Engine.PrefabBuilder != null ? Engine.PrefabBuilder(in_path) : null;
                if (l_prefab != null)
                {
                    Engine.MakeAsset(l_prefab);
                    l_prefab.m_activeSelf = true;
                }
                else
                {
                    l_prefab = new GameObject(l_name, true, true);
                }
                if (in_type == typeof(Object) || in_type == typeof(GameObject))
                {
                    return l_prefab;
                }
                if (typeof(Transform).IsAssignableFrom(in_type))
                {
                    return l_prefab.transform;
                }
                Component l_component = l_prefab.GetComponentOfType(in_type);
                return l_component != null ? l_component : l_prefab.AddComponent(in_type);
            }

            Type l_made = in_type == typeof(Texture) ? typeof(Texture2D) : in_type;
            Object l_asset = (Object)Activator.CreateInstance(l_made, true);
            l_asset.name = l_name;
            return l_asset;
        }

        /// <summary>The bytes of Engine.ResourcesPath/&lt;path&gt;.&lt;any extension&gt; (names match ignoring case, as in Unity), or null.</summary>
        private static byte[] ReadDataFile(string in_path)
        {
            string[] l_parts = in_path.Split('/');
            string l_folder = Engine.ResourcesPath;
            for (int i = 0; i < l_parts.Length - 1 && l_folder != null; i++)
            {
                l_folder = Directory.Exists(l_folder) ? Match(Directory.GetDirectories(l_folder), l_parts[i], false) : null;
            }
            if (l_folder == null || !Directory.Exists(l_folder) || l_parts[l_parts.Length - 1].Length == 0)
            {
                return null;
            }
            string l_file = Match(Directory.GetFiles(l_folder), l_parts[l_parts.Length - 1], true);
            return l_file != null ? File.ReadAllBytes(l_file) : null;
        }

        /// <summary>The entry with that name (without extension for files; .meta files skipped), exact case first.</summary>
        private static string Match(string[] in_entries, string in_name, bool in_withoutExtension)
        {
            Array.Sort(in_entries, StringComparer.Ordinal);
            string l_ignoringCase = null;
            foreach (string l_entry in in_entries)
            {
                if (l_entry.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string l_name = in_withoutExtension ? Path.GetFileNameWithoutExtension(l_entry) : Path.GetFileName(l_entry);
                if (l_name == in_name)
                {
                    return l_entry;
                }
                if (l_ignoringCase == null && string.Equals(l_name, in_name, StringComparison.OrdinalIgnoreCase))
                {
                    l_ignoringCase = l_entry;
                }
            }
            return l_ignoringCase;
        }
    }
}
