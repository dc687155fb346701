/*
 * Defers scene loads and quitting to ServiceUpdate: the request methods only set fields, and the
 * next update tears down local directors and then carries out the request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordeRix
{
    public class SceneService : Service
    {
        public SceneService()
        {
        }

        public void LoadScene(string in_sceneName)
        {
            // Only the first request is kept until ServiceUpdate consumes it; LoadScene("A") then
            // LoadScene("B") in one frame loads A.
            if (string.IsNullOrEmpty(m_nextScene))
            {
                m_nextScene = in_sceneName;
            }
        }

        public void QuitApplication()
        {
            m_quit = true;
        }

        public override void ServiceUpdate()
        {
            // Quitting takes priority over a pending scene load, and local directors are disposed
            // before the global one.
            if (m_quit)
            {
                DisposeLocalDirector();
                GlobalDirector toDispose = GameObject.FindObjectOfType<GlobalDirector>();
                toDispose.Dispose();
                UnityEngine.Application.Quit();
                return;
            }

            if (!string.IsNullOrEmpty(m_nextScene))
            {
                DisposeLocalDirector();

                TaggedResourceLoadService resourceLoadService = GlobalDirector.Service<TaggedResourceLoadService>();
                if (resourceLoadService != null)
                {
                    // The active scene's name is read before LoadScene runs, so the atlas
                    // resources of the scene being left are unloaded, not those of the next scene.
                    resourceLoadService.UnloadSceneAtlasResources(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                }

                UnityEngine.SceneManagement.SceneManager.LoadScene(m_nextScene);
                // Clearing the name lets the next LoadScene request be accepted.
                m_nextScene = string.Empty;
            }
        }

        private void DisposeLocalDirector()
        {
            LocalDirector[] localDirectors = GameObject.FindObjectsOfType<LocalDirector>();
            for (int i = 0; i < localDirectors.Length; ++i)
            {
                localDirectors[i].Dispose();
            }
        }

        private string m_nextScene = string.Empty;
        private bool m_quit;
    }
}
