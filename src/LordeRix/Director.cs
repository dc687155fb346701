using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// What the global and the local directors share: a provider of services and the two state
    /// hooks, StartOnState (once, when every service is ready) and UpdateOnState (each frame
    /// after that). A service reaches its director through this type.
    /// </summary>
    public abstract class Director : MonoBehaviour
    {
        protected ServiceProvider m_serviceProvider;

        /// <summary>
        /// Returns null when no service of that type is registered here.
        /// </summary>
        public T GetService<T>() where T : Service
        {
            return m_serviceProvider != null ? m_serviceProvider.GetService<T>() : null;
        }

        protected virtual void StartOnState()
        {
        }

        protected virtual void UpdateOnState()
        {
        }

        /// <summary>
        /// True from StartOnState until the director is disposed; the service updates run only
        /// then.
        /// </summary>
        protected abstract bool IsRunning();

        /// <summary>
        /// A running director's frame: the service updates, then UpdateOnState unless a service
        /// (the scene service, on a load or quit) has disposed the director meanwhile.
        /// </summary>
        protected void UpdateRunning()
        {
            m_serviceProvider.Update();

            if (IsRunning())
            {
                UpdateOnState();
            }
        }

        protected void LateUpdate()
        {
            if (IsRunning())
            {
                m_serviceProvider.LateUpdate();
            }
        }

        protected void FixedUpdate()
        {
            if (IsRunning())
            {
                m_serviceProvider.FixedUpdate();
            }
        }

        protected void OnApplicationPause(bool in_paused)
        {
            if (!IsRunning())
            {
                return;
            }

            if (in_paused)
            {
                m_serviceProvider.Pause();
            }
            else
            {
                m_serviceProvider.Resume();
            }
        }
    }
}
