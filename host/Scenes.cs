using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the roots of each scene the code loads, as Unity would load them from the scene
    /// file: the scene's director and the objects the code looks up by name or type. No art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The first scene of the build; the code never names it.
        /// </summary>
        public const string k_boot = "Boot";

        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>
        {
            { k_boot, BuildBoot },
            { "Main", BuildMain },
            { "MainMenu", BuildMainMenu },
            { "CharacterSelect", BuildCharacterSelect },
            { "Salon", BuildSalon },
            { "Makeup", BuildMakeUp },
            { "Dressup", BuildDressUp },
            { "Event", BuildEvent },
            { "Nails", BuildNails },
            { "Selfie", BuildSelfie },
        };

        /// <summary>
        /// Hands the builders to the engine stand-in and loads the first scene.
        /// </summary>
        public static void Start()
        {
            Engine.SceneBuilder = Build;
            Engine.PrefabBuilder = BuildPrefab;
            UnityEngine.SceneManagement.SceneManager.LoadScene(k_boot);
        }

        public static void Build(string in_sceneName)
        {
            Action builder;
            if (s_builders.TryGetValue(in_sceneName, out builder))
            {
                builder();
            }
        }

        private static void BuildBoot()
        {
            new GameObject("OBBDownloader").AddComponent<OBBDownloaderSceneController>();
        }

        private static void BuildMain()
        {
            BuildCanvas();
            GameObject overlay = new GameObject("PostVideoOverlay");
            overlay.AddComponent<CanvasGroup>();
            overlay.AddComponent<FadeReporter>();
            BuildCurtain();

            new GameObject("GlobalDirector").AddComponent<LordeRix.SpookGlobalDirector>();
            new GameObject("MainDirector").AddComponent<MainDirector>();
        }

        /// <summary>
        /// The scene's UI canvas, which parentless UI attaches to.
        /// </summary>
        private static void BuildCanvas()
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<UICanvasController>();
        }

        /// <summary>
        /// The curtain keeps itself across scenes once it has initialised.
        /// </summary>
        private static void BuildCurtain()
        {
            if (UnityEngine.Object.FindObjectOfType<UICurtain>() != null)
            {
                return;
            }

            GameObject curtain = new GameObject("UICurtain");
            GameObject container = Child(curtain, "UI");
            Child(container, "ContainerLeft").AddComponent<RectTransform>();
            Child(container, "ContainerRight").AddComponent<RectTransform>();
            curtain.AddComponent<UICurtain>();
        }

        private static GameObject Child(GameObject in_parent, string in_name)
        {
            GameObject child = new GameObject(in_name);
            child.transform.SetParent(in_parent.transform, false);
            return child;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints when the overlay starts to fade and when it is clear.
    /// </summary>
    public class FadeReporter : MonoBehaviour
    {
        private float m_lastAlpha = 1f;

        private void LateUpdate()
        {
            float alpha = GetComponent<CanvasGroup>().alpha;
            if (alpha < 1f && m_lastAlpha >= 1f)
            {
                Debug.Log(name + " fading");
            }
            if (alpha <= 0f && m_lastAlpha > 0f)
            {
                Debug.Log(name + " clear");
            }
            m_lastAlpha = alpha;
        }
    }
}
