/*
 * Keeps two kinds of asset-bundle state. Each instance holds bundles that LoadAssetBundlesForKey
 * diffs and swaps. Static maps let the static LoadResource methods fall back from Unity's
 * Resources folder to bundles. A bundle key must first be registered through LoadResourcesBundle,
 * because each bundle lookup puts that key's folder in front of the asset path. Creating an
 * instance clears those static folder registrations. The UI atlas helpers build a folder and a key
 * from the current ResourceTag of ResourceLevelSettings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LordeRix;

namespace LordeRix
{
    public class AssetBundleService : Service
    {
        /// <summary>
        /// Only this key gets a folder from LoadResourcesBundle; any other key is registered with
        /// an empty prefix.
        /// </summary>
        public const string k_genericResourcesBundleKey = "allresources";
        public const string k_genericResourcesFolder = "Assets/AllResources/";

        private static Dictionary<string, string> s_resourcesAssetBundleFolders = new Dictionary<string, string>();
        /// <summary>
        /// The LoadResource fallbacks search these bundles in enumeration order. Each key here
        /// needs an entry in s_resourcesAssetBundleFolders, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, AssetBundle> s_loadedResourcesAssetBundles = new Dictionary<string, AssetBundle>();

        private Dictionary<string, AssetBundle> m_loadedBundles = new Dictionary<string, AssetBundle>();

        public AssetBundleService()
        {
            // The folder map is static, so creating any instance wipes the registrations for every
            // caller.
            s_resourcesAssetBundleFolders.Clear();
        }

        private void LoadAssetBundlesForKey(string[] in_manifestKeys)
        {
            // An empty key list keeps the loaded bundles instead of unloading them all.
            if (in_manifestKeys.Length == 0)
            {
                return; // don't do anything
            }

            string[] currentPaths = GetUniquePathsForKeys(in_manifestKeys);
            // Except yields distinct elements, so a duplicate path is loaded once. Example: with
            // {a,b} loaded and {b,c} current, a is unloaded, c is loaded and b is kept.
            List<string> pathsToRemove = m_loadedBundles.Keys.Except(currentPaths).ToList();
            List<string> pathsToAdd = currentPaths.Except(m_loadedBundles.Keys).ToList();

            for (int i = 0; i < pathsToRemove.Count; ++i)
            {
                AssetBundle bundle = m_loadedBundles[pathsToRemove[i]];
                // Unload(true) also destroys assets already loaded from the bundle. All unloading
                // runs before any loading, so memory is freed first.
                bundle.Unload(true);
                m_loadedBundles.Remove(pathsToRemove[i]);
            }

            for (int i = 0; i < pathsToAdd.Count; ++i)
            {
                AssetBundle newBundle = AssetBundle.LoadFromFile(pathsToAdd[i]);
                m_loadedBundles.Add(pathsToAdd[i], newBundle);
                newBundle.LoadAllAssets();
            }
        }

        private string[] GetUniquePathsForKeys(string[] in_keys)
        {
            List<string> uniquePaths = new List<string>();

            for (int i = 0; i < in_keys.Length; ++i)
            {
            }

            return uniquePaths.ToArray();
        }

        public static string GetUIAtlasesBundleFolder()
        {
            // With a ResourceTag of "HD" this gives "Assets/AssetBundles/UIAtlas/.HD/". The key
            // below lower-cases the tag, giving "UIAtlas/.hd".
            return string.Format("{0}{1}{2}.{3}/", "Assets/", "AssetBundles/", "UIAtlas/", ResourceLevelSettings.GetInstance().ResourceTag);
        }

        public static string GetUIAtlasesBundleKey()
        {
            return string.Format("{0}.{1}", "UIAtlas/", ResourceLevelSettings.GetInstance().ResourceTag.ToLowerInvariant());
        }

        public static void LoadResourcesBundle(string in_bundleKey)
        {
            // A key that is already registered is ignored and keeps its first folder.
            if (!s_resourcesAssetBundleFolders.ContainsKey(in_bundleKey))
            {
                string emptyFolder = string.Empty;
                if (in_bundleKey == k_genericResourcesBundleKey)
                {
                    emptyFolder = k_genericResourcesFolder;
                }
                s_resourcesAssetBundleFolders.Add(in_bundleKey, emptyFolder);
            }
        }

        public static T LoadResource<T>(string in_resourcePath, string in_fileExtension) where T : Object
        {
            T theResource = default(T);
            // Resources wins, and bundles are tried only on a miss. For example, the generic
            // bundle with "Icons/Star" and ".png" looks up "Assets/AllResources/Icons/Star.png".
            // The result is null if nothing matches.
            theResource = UnityEngine.Resources.Load<T>(in_resourcePath);
            if (theResource == null)
            {
                foreach (KeyValuePair<string, AssetBundle> bundles in s_loadedResourcesAssetBundles)
                {
                    theResource = bundles.Value.LoadAsset<T>(s_resourcesAssetBundleFolders[bundles.Key] + in_resourcePath + in_fileExtension);
                    if (theResource != null)
                    {
                        break;
                    }
                }
            }
            return theResource;
        }

        public static T[] LoadAllResources<T>(string in_resourcePath, string in_fileExtension) where T : Object
        {
            T[] theResources = null;
            // LoadAll reads a whole Resources folder. The fallback instead loads one bundle asset
            // together with its sub-assets, such as the sprites of a sliced texture.
            theResources = UnityEngine.Resources.LoadAll<T>(in_resourcePath);
            if (theResources == null || theResources.Length == 0)
            {
                foreach (KeyValuePair<string, AssetBundle> bundles in s_loadedResourcesAssetBundles)
                {
                    theResources = bundles.Value.LoadAssetWithSubAssets<T>(s_resourcesAssetBundleFolders[bundles.Key] + in_resourcePath + in_fileExtension);
                    if (theResources != null && theResources.Length > 0)
                    {
                        break;
                    }
                }
            }
            return theResources;
        }

        public static IEnumerator LoadResourceAsync<T>(string in_resourcePath, string in_fileExtension, System.Action<T> in_completeAction) where T : Object
        {
            T outputResource = default(T);
            ResourceRequest request = UnityEngine.Resources.LoadAsync<T>(in_resourcePath);
            // Must run as a coroutine. Each request, including each bundle tried in turn, is
            // awaited before the next step. in_completeAction gets exactly one call, with null
            // when nothing matched.
            yield return request;

            outputResource = request.asset as T;
            if (outputResource == null)
            {
                foreach (KeyValuePair<string, AssetBundle> bundles in s_loadedResourcesAssetBundles)
                {
                    AssetBundleRequest bundleRequest = bundles.Value.LoadAssetAsync<T>(s_resourcesAssetBundleFolders[bundles.Key] + in_resourcePath + in_fileExtension);
                    yield return bundleRequest;

                    outputResource = bundleRequest.asset as T;
                    if (outputResource != null)
                    {
                        break;
                    }
                }
            }
            in_completeAction(outputResource);
        }
    }
}
