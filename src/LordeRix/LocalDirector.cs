using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The director of one scene. It waits for the global director to be ready, registers its
    /// scene's services (OnRegisteringLocalServices), waits until they are all ready, calls
    /// StartOnState once, then UpdateOnState and the service updates each frame. The scene
    /// service disposes it before the next scene loads.
    /// </summary>
    public abstract class LocalDirector : Director
    {
        private enum State
        {
            NONE,
            WAIT_FOR_GLOBAL,
            WAIT_FOR_SERVICES,
            RUNNING,
            DISPOSED,
        }

        private static LocalDirector s_instance;

        private State m_state = State.NONE;

        protected override bool IsRunning()
        {
            return m_state == State.RUNNING;
        }

        /// <summary>
        /// The current scene's director, or null between a dispose and the next scene.
        /// </summary>
        public static LocalDirector GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// True once every local service is ready and StartOnState has run.
        /// </summary>
        public bool IsReady()
        {
            return IsRunning();
        }

        /// <summary>
        /// Runs OnLocalDirectorDispose (only if the director has started), then unregisters the
        /// local services. Safe to call more than once.
        /// </summary>
        public void Dispose()
        {
            if (m_state == State.DISPOSED)
            {
                return;
            }

            State previousState = m_state;
            m_state = State.DISPOSED;

            if (previousState == State.RUNNING)
            {
                OnLocalDirectorDispose();
            }

            if (m_serviceProvider != null)
            {
                m_serviceProvider.Dispose();
            }

            Debug.Log(GetDirectorName() + " disposed");

            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        protected virtual string GetDirectorName()
        {
            return GetType().Name;
        }

        protected virtual void OnRegisteringLocalServices()
        {
        }

        protected virtual void OnLocalDirectorDispose()
        {
        }

        protected void Awake()
        {
            if (s_instance != null && s_instance != this && s_instance.m_state != State.DISPOSED)
            {
                Debug.LogWarning(GetDirectorName() + ": replaces " + s_instance.GetDirectorName() + ", which was not disposed");
            }

            s_instance = this;
            m_serviceProvider = new ServiceProvider(this, GetDirectorName());
            m_state = State.WAIT_FOR_GLOBAL;
        }

        protected void Start()
        {
            Advance();
        }

        protected void Update()
        {
            if (m_state == State.RUNNING)
            {
                UpdateRunning();
            }
            else
            {
                Advance();
            }
        }

        protected void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Moves through the start-up states as far as it can this frame.
        /// </summary>
        private void Advance()
        {
            if (m_state == State.WAIT_FOR_GLOBAL)
            {
                // The global services must be up first: local services use them as they start.
                if (!GlobalDirector.IsGlobalDirectorReady())
                {
                    return;
                }

                // The state moves on first, so a service that throws as it starts is not
                // registered again on the next frame.
                m_state = State.WAIT_FOR_SERVICES;
                Debug.Log(GetDirectorName() + ": adding services");
                OnRegisteringLocalServices();
                m_serviceProvider.CompleteInitialisation();
            }

            if (m_state == State.WAIT_FOR_SERVICES && m_serviceProvider.AreAllServicesReady())
            {
                m_state = State.RUNNING;
                StartOnState();
                Debug.Log(GetDirectorName() + " ready");
            }
        }
    }
}
