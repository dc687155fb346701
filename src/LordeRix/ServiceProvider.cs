using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// A director's registry of services, one per type, kept in registration order. Services are
    /// initialised and updated in that order and unregistered in the reverse order.
    /// </summary>
    public class ServiceProvider
    {
        private readonly Director m_ownerDirector;
        private readonly string m_ownerName;
        private readonly List<Service> m_services = new List<Service>();
        private readonly Dictionary<Type, Service> m_servicesByType = new Dictionary<Type, Service>();
        private bool m_initialisationComplete;

        public ServiceProvider(Director in_ownerDirector, string in_ownerName)
        {
            m_ownerDirector = in_ownerDirector;
            m_ownerName = in_ownerName;
        }

        public void RegisterService<T>() where T : Service, new()
        {
            if (m_servicesByType.ContainsKey(typeof(T)))
            {
                Debug.LogWarning(string.Format("{0}: service {1} is already registered", m_ownerName, typeof(T).Name));
                return;
            }

            RegisterService(new T());
        }

        /// <summary>
        /// Registers a service built by the caller, for services whose constructor takes
        /// arguments. A service registered after initialisation is initialised at once.
        /// </summary>
        public void RegisterService(Service in_service)
        {
            if (in_service == null)
            {
                return;
            }

            Type serviceType = in_service.GetType();
            if (m_servicesByType.ContainsKey(serviceType))
            {
                Debug.LogWarning(string.Format("{0}: service {1} is already registered", m_ownerName, serviceType.Name));
                return;
            }

            in_service.SetOwnerDirector(m_ownerDirector);
            m_services.Add(in_service);
            m_servicesByType.Add(serviceType, in_service);
            Debug.Log(string.Format("{0}: service {1} registered", m_ownerName, serviceType.Name));

            if (m_initialisationComplete)
            {
                in_service.OnCompleteInitialisation();
            }
        }

        /// <summary>
        /// Returns the service registered with exactly this type, else the first one registered
        /// that derives from it, else null.
        /// </summary>
        public T GetService<T>() where T : Service
        {
            Service service;
            if (m_servicesByType.TryGetValue(typeof(T), out service))
            {
                return (T)service;
            }

            for (int i = 0; i < m_services.Count; ++i)
            {
                T derived = m_services[i] as T;
                if (derived != null)
                {
                    return derived;
                }
            }

            return null;
        }

        /// <summary>
        /// Called by the director once every service is registered.
        /// </summary>
        public void CompleteInitialisation()
        {
            m_initialisationComplete = true;
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].OnCompleteInitialisation();
            }
        }

        public bool AreAllServicesReady()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                if (!m_services[i].IsServiceReady())
                {
                    return false;
                }
            }

            return true;
        }

        // The loops below read Count on every pass: a service may dispose this provider while it
        // is being updated (the scene service disposes the global director on quit).
        public void Update()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].ServiceUpdate();
            }
        }

        public void LateUpdate()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].ServiceLateUpdate();
            }
        }

        public void FixedUpdate()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].ServiceFixedUpdate();
            }
        }

        public void Pause()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].OnApplicationPause();
            }
        }

        public void Resume()
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                m_services[i].OnApplicationResume();
            }
        }

        /// <summary>
        /// Unregisters every service, the last registered first. The services stay reachable
        /// while they unregister.
        /// </summary>
        public void Dispose()
        {
            for (int i = m_services.Count - 1; i >= 0; --i)
            {
                m_services[i].OnUnregister();
            }

            Debug.Log(string.Format("{0}: {1} services unregistered", m_ownerName, m_services.Count));
            m_services.Clear();
            m_servicesByType.Clear();
            m_initialisationComplete = false;
        }
    }
}
