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
            { "AnimationRecording", BuildAnimationRecording },
            { "AnimationRender", BuildAnimationRender },
        };

        /// <summary>
        /// Hands the builders to the engine stand-in and loads the first scene, or the scene
        /// named, as the editor opens one.
        /// </summary>
        public static void Start(string in_sceneName = k_boot)
        {
            Engine.SceneBuilder = Build;
            Engine.PrefabBuilder = BuildPrefab;
            UnityEngine.SceneManagement.SceneManager.LoadScene(in_sceneName);
        }

        public static void Build(string in_sceneName)
        {
            Action builder;
            if (s_builders.TryGetValue(in_sceneName, out builder))
            {
                builder();
            }
        }

        /// <summary>
        /// The boot scene: the controller and, for its Android branch, the text, the allow button
        /// (its label a child, its press the controller's) and the download wheel. The controller
        /// wakes once its fields are set.
        /// </summary>
        private static void BuildBoot()
        {
            GameObject boot = new GameObject("OBBDownloader");
            boot.SetActive(false);
            OBBDownloaderSceneController controller = boot.AddComponent<OBBDownloaderSceneController>();
            GameObject button = new GameObject("AuthoriseButton");
            Child(button, "Label").AddComponent<UnityEngine.UI.Text>();
            button.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(controller.OnAuthorisePressed);
            LobbySetField(controller, "m_text", new GameObject("Text").AddComponent<UnityEngine.UI.Text>());
            LobbySetField(controller, "m_authoriseButton", button);
            LobbySetField(controller, "m_downloadingWheel", new GameObject("DownloadingWheel"));
            boot.SetActive(true);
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
