using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The one director that lives for the whole run (kept across scene loads). It boots the
    /// framework in states: add the services, wait until every one is ready, call StartOnState
    /// once, then UpdateOnState and the service updates each frame. Service&lt;T&gt;() is the
    /// global service locator.
    /// </summary>
    public abstract class GlobalDirector : Director
    {
        private enum State
        {
            NONE,
            ADD_SERVICES,
            WAIT_FOR_SERVICES,
            RUNNING,
            DISPOSED,
        }

        private static GlobalDirector s_instance;

        private State m_state = State.NONE;

        protected override bool IsRunning()
        {
            return m_state == State.RUNNING;
        }

        public static GlobalDirector GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Returns null when there is no global director or no such service is registered.
        /// </summary>
        public static T Service<T>() where T : Service
        {
            if (s_instance == null)
            {
                return null;
            }

            return s_instance.GetService<T>();
        }

        /// <summary>
        /// True once every global service is ready and StartOnState has run.
        /// </summary>
        public static bool IsGlobalDirectorReady()
        {
            return s_instance != null && s_instance.IsRunning();
        }

        public static Transform GetGlobalDirectorTransform()
        {
            return s_instance != null ? s_instance.transform : null;
        }

        /// <summary>
        /// Unregisters every global service. Called on quit, after the local directors.
        /// </summary>
        public void Dispose()
        {
            if (m_state == State.DISPOSED)
            {
                return;
            }

            m_state = State.DISPOSED;
            if (m_serviceProvider != null)
            {
                m_serviceProvider.Dispose();
            }

            Debug.Log(GetType().Name + " disposed");

            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Registers the framework services that the game fetches from the global director. They
        /// come before the game's own, which subclasses add after calling this.
        /// </summary>
        protected virtual void OnStartAddServicesState()
        {
            m_serviceProvider.RegisterService<MessageService>();
            m_serviceProvider.RegisterService<TaggedResourceLoadService>();
            m_serviceProvider.RegisterService<LocalisationService>();
            m_serviceProvider.RegisterService<AudioService>();
            m_serviceProvider.RegisterService<SceneService>();
            m_serviceProvider.RegisterService<InputService>();
        }

        protected void Awake()
        {
            if (s_instance != null && s_instance != this)
            {
                // A second global director (the first scene loaded again) gives way to the first.
                Debug.LogWarning(GetType().Name + ": a global director already exists, this one is removed");
                Destroy(this);
                return;
            }

            s_instance = this;
            DontDestroyOnLoad(gameObject);
            m_serviceProvider = new ServiceProvider(this, GetType().Name);
            m_state = State.ADD_SERVICES;
        }

        /// <summary>
        /// Services are added in Start, once every object of the first scene exists.
        /// </summary>
        protected void Start()
        {
            if (m_state != State.ADD_SERVICES)
            {
                return;
            }

            Debug.Log(GetType().Name + ": adding services");
            OnStartAddServicesState();
            m_serviceProvider.CompleteInitialisation();
            m_state = State.WAIT_FOR_SERVICES;
            TryStart();
        }

        protected void Update()
        {
            if (m_state == State.WAIT_FOR_SERVICES)
            {
                TryStart();
            }
            else if (m_state == State.RUNNING)
            {
                UpdateRunning();
            }
        }

        protected void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        private void TryStart()
        {
            if (!m_serviceProvider.AreAllServicesReady())
            {
                return;
            }

            m_state = State.RUNNING;
            StartOnState();
            Debug.Log(GetType().Name + " ready");
        }
    }
}
