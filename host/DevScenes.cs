using UnityEngine;

namespace Host
{
    /// <summary>
    /// The developer tools: the debug menu's prefab, and the recorder scenes that Unity opens in
    /// its editor (the host opens one when started with its name).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Frames a scene opened by name runs at most before the first line is read; it stops
        /// early once its labels have stayed unchanged for k_devSceneQuietSeconds (the recorder
        /// changes them at least every two seconds until it has played every animation).
        /// </summary>
        public const int k_devSceneFrames = 36000;
        public const float k_devSceneQuietSeconds = 5f;

        public static bool IsDevSceneQuiet()
        {
            return Object.FindObjectOfType<LabelReporter>() != null && Time.time - LabelReporter.s_changedAt > k_devSceneQuietSeconds;
        }

        /// <summary>
        /// The recorder scene: the director on the camera, with the two labels it writes and
        /// one camera framing (entry 0, the default, which needs no filter).
        /// </summary>
        private static void BuildAnimationRecording()
        {
            AnimationRecording director = DevSceneDirector<AnimationRecording>();
            AnimationRecording.CameraSetup framing = new AnimationRecording.CameraSetup { filter = string.Empty, orthographicSize = 5f };
            LobbySetField(director, "m_cameraSetups", new[] { framing });
            LobbySetField(director, "m_timeScale", 1f);
        }

        /// <summary>
        /// The renderer's scene also holds the animation settings its animation service reads.
        /// </summary>
        private static void BuildAnimationRender()
        {
            DevSceneDirector<AnimationRender>();
            new GameObject("CharacterAnimationSettings").AddComponent<CharacterAnimationSettingsMono>().Settings = LobbyAnimationSettings();
        }

        /// <summary>
        /// A developer scene holds the global director too, since Unity opens it on its own; its
        /// director sits on the camera, with the labels for the customer and the animation.
        /// </summary>
        private static T DevSceneDirector<T>() where T : LordeRix.LocalDirector
        {
            new GameObject("GlobalDirector").AddComponent<LordeRix.SpookGlobalDirector>();
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();

            GameObject camera = new GameObject(typeof(T).Name);
            camera.AddComponent<Camera>();
            T director = camera.AddComponent<T>();
            LobbySetField(director, "m_character", DevSceneLabel(canvas, "Character"));
            LobbySetField(director, "m_animation", DevSceneLabel(canvas, "Animation"));
            return director;
        }

        private static TMPro.TextMeshProUGUI DevSceneLabel(GameObject in_canvas, string in_name)
        {
            GameObject label = LobbyUIChild(in_canvas, in_name);
            label.AddComponent<LabelReporter>();
            return label.AddComponent<TMPro.TextMeshProUGUI>();
        }

        /// <summary>
        /// The debug button of a scene whose director registers DEBUG: it pushes the debug menu.
        /// </summary>
        private static void DebugButton(GameObject in_container)
        {
            LobbyButton(in_container, "Debug_Button", "debug").AddComponent<FAPushModal>().m_pushState = "DEBUG";
        }

        /// <summary>
        /// The debug menu (UIDebug, its "UI" container) with the button that validates every
        /// activity of the active customer.
        /// </summary>
        private static GameObject BuildDebugCommands(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            GameObject container = LobbyUIChild(root, "UI");
            root.AddComponent<UIDebug>();
            GameObject button = LobbyUIChild(container, "CompleteActivities");
            button.AddComponent<UIButtonInteractionController>();
            button.AddComponent<FACompleteActivities>();
            LobbyFillSerializedDefaults(root);
            return root;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints a label's text when it changes.
    /// </summary>
    public class LabelReporter : MonoBehaviour
    {
        public static float s_changedAt;

        private string m_shown = string.Empty;

        private void LateUpdate()
        {
            string text = GetComponent<TMPro.TextMeshProUGUI>().text;
            if (text != m_shown)
            {
                m_shown = text;
                s_changedAt = Time.time;
                Debug.Log(name + ": " + text);
            }
        }
    }
}
