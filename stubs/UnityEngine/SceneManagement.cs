// Stand-in for UnityEngine.SceneManagement (Unity engine): loading scenes through the host's scene builders.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>Whether a loaded scene replaces the current one.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        private readonly string m_name;
        private readonly int m_buildIndex;

        internal Scene(string in_name, int in_buildIndex)
        {
            m_name = in_name;
            m_buildIndex = in_buildIndex;
        }

        public string name
        {
            get { return m_name ?? string.Empty; }
        }

        /// <summary>The scene's number: the order in which scene names were first loaded (-1 before any).</summary>
        public int buildIndex
        {
            get { return m_buildIndex; }
        }
    }

    /// <summary>
    /// Loads scenes: at the end of the frame (at once between frames) the current scene's objects
    /// are destroyed, except those kept on load, and Engine.SceneBuilder builds the new one.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveSceneName, Engine.ActiveSceneIndex);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName, mode);
        }
    }
}
