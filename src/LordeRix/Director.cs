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
    }
}
