/*
 * Shadows UnityEngine.SceneManagement.SceneManager.LoadScene inside the LordeRix namespace with a
 * method that returns without loading anything.
 */
using System;

namespace LordeRix
{
    public static class SceneManager
    {
        [Obsolete("SceneManager.LoadScene is locked. Use the LordeRix.SceneService.LoadScene instead.")]
        public static void LoadScene(string in_sceneName, UnityEngine.SceneManagement.LoadSceneMode in_mode = UnityEngine.SceneManagement.LoadSceneMode.Single)
        {
            return;
        }
    }
}
