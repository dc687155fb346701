using System;
using System.Collections.Generic;
using System.Reflection;
using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The selfie camera scene "Selfie": the camera picture, the camera that renders photos and
    /// videos, the selfie screen with the filter list, the camera permission and camera switch
    /// buttons and the waiting spinner, and the scene's director. Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The filter list (scene data): each filter is named after its lock (IAPUtils locks
        /// Selfie_Dracu and Selfie_Isi in packs) and loads its prefab.
        /// </summary>
        private static readonly string[,] k_selfieFilters =
        {
            { "Selfie_Cat", "Prefabs/Selfie/FilterCat" },
            { "Selfie_Rudolph", "Prefabs/Selfie/FilterRudolph" },
            { "Selfie_Dracu", "Prefabs/Selfie/FilterDraculaura" },
            { "Selfie_Isi", "Prefabs/Selfie/FilterIsi" },
        };

        /// <summary>
        /// The parts every character filter places on the face.
        /// </summary>
        private static readonly string[] k_characterFilterParts =
        {
            "m_container", "m_uniformContainer", "m_eyeLeft", "m_eyeRight", "m_makeupLeft", "m_makeupRight",
        };

        private static void BuildSelfie()
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();

            LobbyRoot(roots, "Main Camera").AddComponent<Camera>();
            GameObject renderCamera = LobbyRoot(roots, "RenderCamera");
            renderCamera.AddComponent<Camera>();
            renderCamera.AddComponent<RenderCamera>();

            GameObject image = LobbyRoot(roots, "FaceRecognitionImage");
            image.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("FaceRecognition"));
            image.AddComponent<FaceRecognitionImage>();

            // The filter button the list copies; the holder stays inactive.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject buttonPrefab = SelfieFilterButton(prefabs);

            GameObject uiCamera = LobbyRoot(roots, "ForegroundUICamera");
            GameObject canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(canvas, uiCamera.AddComponent<Camera>());
            GameObject screen = LobbyUIChild(canvas, "UISelfie");
            screen.AddComponent<UISelfie>();

            FaceRecognitionFiltersList.FilterDesc[] filters = new FaceRecognitionFiltersList.FilterDesc[k_selfieFilters.GetLength(0)];
            for (int i = 0; i < filters.Length; ++i)
            {
                filters[i] = new FaceRecognitionFiltersList.FilterDesc { DisplayName = k_selfieFilters[i, 0], ImageKey = string.Empty, PrefabPath = k_selfieFilters[i, 1] };
            }
            FaceRecognitionFiltersList list = LobbyUIChild(screen, "FiltersList").AddComponent<FaceRecognitionFiltersList>();
            LobbySetField(list, "m_filters", filters);
            LobbySetField(list, "m_buttonPrefab", buttonPrefab);

            GameObject authorize = LobbyUIChild(screen, "Authorize_Button");
            authorize.AddComponent<Button>();
            authorize.AddComponent<FaceRecognitionAuthorize>();
            GameObject changeCamera = LobbyUIChild(screen, "ChangeCamera_Button");
            changeCamera.AddComponent<Button>();
            changeCamera.AddComponent<FaceRecognitionChangeCamera>();

            GameObject waiting = LobbyUIChild(canvas, "UIWaitingScreen");
            GameObject spinner = LobbyUIChild(LobbyUIChild(waiting, "Container"), "Spinner");
            spinner.SetActive(false);
            LobbySetField(waiting.AddComponent<UIWaitingController>(), "m_spinner", spinner.transform);

            LobbyOpenRoots(roots);

            new GameObject("SelfieDirector").AddComponent<SelfieDirector>();
        }

        /// <summary>
        /// A filter item: the list renames it after its filter; its button shows the background,
        /// the icon, the name and the recording fill, selects the filter and answers its lock.
        /// </summary>
        private static GameObject SelfieFilterButton(GameObject in_holder)
        {
            GameObject item = LobbyUIChild(in_holder, "FilterItem");
            GameObject button = LobbyUIChild(item, "Filter_Button");
            GameObject background = LobbyUIChild(button, "Background");
            GameObject icon = LobbyUIChild(button, "Icon");
            GameObject recording = LobbyUIChild(button, "Recording");
            background.AddComponent<UISpriteSetter>();
            icon.AddComponent<UISpriteSetter>();
            GameObject status = LobbyUIChild(button, "ButtonStatus");
            status.AddComponent<Image>();
            status.AddComponent<UISpriteSetter>();

            FaceRecognitionFilterButton filterButton = button.AddComponent<FaceRecognitionFilterButton>();
            LobbySetField(filterButton, "m_background", background.AddComponent<Image>());
            LobbySetField(filterButton, "m_icon", icon.AddComponent<Image>());
            LobbySetField(filterButton, "m_text", LobbyUIChild(button, "Text").AddComponent<TextMeshProUGUI>());
            LobbySetField(filterButton, "m_recording", recording.AddComponent<Image>());
            button.AddComponent<UIButtonStatus>();
            button.AddComponent<UILockedButtonStatusController>();
            button.AddComponent<UIButtonInteractionController>();
            button.AddComponent<FASelectSelfie>();
            LobbyFillSerializedDefaults(item);
            return item;
        }

        /// <summary>
        /// A filter prefab: its Filter component, and a blank child for each part it places.
        /// </summary>
        private static GameObject SelfieFilterPrefab<T>(string in_path, params string[] in_parts) where T : IFilter
        {
            GameObject root = PrefabRoot(in_path);
            T filter = root.AddComponent<T>();
            root.AddComponent<FilterReporter>();
            List<string> parts = new List<string>(k_characterFilterParts);
            parts.AddRange(in_parts);
            foreach (string part in parts)
            {
                GameObject child = Child(root, part);
                Type type = null;
                for (Type owner = typeof(T); type == null; owner = owner.BaseType)
                {
                    FieldInfo field = owner.GetField(part, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    type = field != null ? field.FieldType : null;
                }
                LobbySetField(filter, part, type == typeof(Transform) ? child.transform : child.AddComponent(type));
            }
            LobbyFillSerializedDefaults(root);
            return root;
        }

        private static GameObject BuildFilterCat(string in_path)
        {
            return SelfieFilterPrefab<FilterCat>(in_path, "m_earLeft", "m_earRight");
        }

        private static GameObject BuildFilterRudolph(string in_path)
        {
            return SelfieFilterPrefab<FilterRudolph>(in_path, "m_earLeft", "m_earRight");
        }

        private static GameObject BuildFilterDraculaura(string in_path)
        {
            return SelfieFilterPrefab<FilterDraculaura>(in_path, "m_leftFang", "m_rightFang");
        }

        private static GameObject BuildFilterIsi(string in_path)
        {
            return SelfieFilterPrefab<FilterIsi>(in_path, "m_earLeft", "m_earRight", "m_feather", "m_gemSparkle");
        }
    }

    /// <summary>
    /// Stands in for the screen: prints when a filter comes onto the camera picture and when it
    /// goes.
    /// </summary>
    public class FilterReporter : MonoBehaviour
    {
        private void Awake()
        {
            Debug.Log("Filter " + name + " loaded");
        }

        private void OnDestroy()
        {
            Debug.Log("Filter " + name + " removed");
        }
    }
}
