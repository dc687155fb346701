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
}
