using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// GameObject helpers.
    /// </summary>
    public static class GameObjectUtils
    {
        /// <summary>
        /// Finds a descendant of in_root by name, depth first in child order, active or not.
        /// in_root itself is not matched. Returns null when there is none.
        /// </summary>
        public static GameObject FindChildByName(GameObject in_root, string in_name)
        {
            Transform rootTransform = in_root.transform;
            for (int i = 0; i < rootTransform.childCount; ++i)
            {
                GameObject child = rootTransform.GetChild(i).gameObject;
                if (child.name == in_name)
                {
                    return child;
                }

                GameObject found = FindChildByName(child, in_name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the prefab at a resource path (no extension) and returns a new instance of it,
        /// kept across scene loads when in_dontDestroyOnLoad is set. Returns null for an empty
        /// path or a prefab that does not load.
        /// </summary>
        public static GameObject InstantiateFromPrefabPath(string in_resourcePath, bool in_dontDestroyOnLoad)
        {
            if (string.IsNullOrEmpty(in_resourcePath))
            {
                return null;
            }

            GameObject prefab = AssetBundleService.LoadResource<GameObject>(in_resourcePath, k_prefabFileExtension);
            if (prefab == null)
            {
                return null;
            }

            GameObject instance = Object.Instantiate(prefab);
            if (in_dontDestroyOnLoad)
            {
                Object.DontDestroyOnLoad(instance);
            }
            return instance;
        }

        private const string k_prefabFileExtension = ".prefab";
    }
}
