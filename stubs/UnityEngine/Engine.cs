// Stand-in for UnityEngine (Unity engine): the player loop. Not a Unity type: the host's handle on the
// stand-in (frames, scene building, quitting, data folders) and the life cycle of scripts behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game as Unity's player loop would: each Frame() advances the clocks by a fixed
    /// 1/60 s, calls Start, FixedUpdate, Update and LateUpdate on the scripts of active objects,
    /// resumes coroutines, then destroys what was destroyed and loads the scene that was asked for.
    /// </summary>
    public static class Engine
    {
        private const string k_dataPathVariable = "GAME_DATA_PATH";
        private const int k_maxChainedSceneLoads = 8;

        private static string s_dataPath;
        private static string s_resourcesPath;

        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly HashSet<Object> s_dying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private static readonly List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
        private static readonly List<string> s_sceneNames = new List<string>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static bool s_inFrame;
        private static bool s_loadingScene;
        private static bool s_buildingScene;
        private static string s_pendingScene;
        private static LoadSceneMode s_pendingMode;
        private static string s_activeScene = string.Empty;

        /// <summary>Builds the named scene's root objects (set by the host).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Builds the prefab at a resource path, as the project's asset would hold it, or returns null (a blank prefab). It builds under an inactive root, which then becomes the asset.</summary>
        public static Func<string, GameObject> PrefabBuilder;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>The frame of the last exception logged (for the console's collapse).</summary>
        internal static int FrameOfLastLog = -2;

        /// <summary>The last URL given to Application.OpenURL.</summary>
        public static string LastOpenedUrl;

        /// <summary>What Application.platform answers (tests may set it).</summary>
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

        /// <summary>What Application.internetReachability answers (tests may set it).</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.NotReachable;

        /// <summary>Every exception given to Debug.LogException, including those thrown by scripts' messages and coroutines.</summary>
        public static readonly List<Exception> LoggedExceptions = new List<Exception>();

        /// <summary>The data folder: GAME_DATA_PATH when set, else "Data" beside the program.</summary>
        public static string DataPath
        {
            get
            {
                if (string.IsNullOrEmpty(s_dataPath))
                {
                    string l_fromEnvironment = Environment.GetEnvironmentVariable(k_dataPathVariable);
                    s_dataPath = !string.IsNullOrEmpty(l_fromEnvironment) ? l_fromEnvironment : Path.Combine(AppContext.BaseDirectory, "Data");
                }
                return s_dataPath;
            }
            set
            {
                s_dataPath = value;
                PlayerPrefs.ClearCache();
            }
        }

        /// <summary>The shipped data files that Resources.Load reads: "Resources" beside the program.</summary>
        public static string ResourcesPath
        {
            get
            {
                if (string.IsNullOrEmpty(s_resourcesPath))
                {
                    s_resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
                }
                return s_resourcesPath;
            }
            set
            {
                s_resourcesPath = value;
                Resources.ClearCache();
            }
        }

        internal static bool InFrame
        {
            get { return s_inFrame; }
        }

        internal static string ActiveSceneName
        {
            get { return s_activeScene; }
        }

        internal static int ActiveSceneIndex
        {
            // The index is the scene's place in the order scenes were first loaded here in single
            // mode, and -1 before any such load; additive loads never enter that list. Unity's
            // build index comes from the build settings instead.
            get { return s_sceneNames.IndexOf(s_activeScene); }
        }

        #region Frame

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            if (s_inFrame)
            {
                return;
            }
            s_inFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                MonoBehaviour[] l_behaviours = s_behaviours.ToArray();

                foreach (MonoBehaviour l_behaviour in l_behaviours)
                {
                    if (IsRunning(l_behaviour) && !l_behaviour.m_started)
                    {
                        l_behaviour.m_started = true;
                        IEnumerator l_routine = Send(l_behaviour, "Start") as IEnumerator;
                        if (l_routine != null)
                        {
                            StartCoroutine(l_behaviour, l_routine);
                        }
                    }
                }
                while (Time.NextFixedStep())
                {
                    SendToStarted(l_behaviours, "FixedUpdate");
                }
                Time.EndFixedSteps();
                SendToStarted(l_behaviours, "Update");
                ResumeCoroutines(false);
                SendToStarted(l_behaviours, "LateUpdate");
                ResumeCoroutines(true);

                ProcessDestroys();
                if (s_pendingScene != null)
                {
                    string l_scene = s_pendingScene;
                    s_pendingScene = null;
                    LoadSceneNow(l_scene, s_pendingMode);
                }
                Input.EndFrame();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        /// <summary>Sends OnApplicationPause(in_paused) to the scripts of active objects, as a phone does when the app goes to the background.</summary>
        public static void ApplicationPause(bool in_paused)
        {
            foreach (MonoBehaviour l_behaviour in s_behaviours.ToArray())
            {
                if (Object.IsAlive(l_behaviour) && l_behaviour.m_awoken && l_behaviour.gameObject.activeInHierarchy)
                {
                    Send(l_behaviour, "OnApplicationPause", in_paused);
                }
            }
        }

        /// <summary>Clears every object (those kept on load too), coroutine, clock, input, the active scene and the caches (for tests).</summary>
        public static void Reset()
        {
            s_deferred.Clear();
            s_pendingScene = null;
            s_pendingDestroy.Clear();
            foreach (GameObject l_object in s_gameObjects.ToArray())
            {
                if (Object.IsAlive(l_object) && l_object.transform.m_parent == null)
                {
                    DestroyNow(l_object);
                }
            }
            s_gameObjects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            s_dying.Clear();
            s_sceneNames.Clear();
            s_activeScene = string.Empty;
            s_inFrame = false;
            s_loadingScene = false;
            s_buildingScene = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ClearCache();
            Resources.ClearCache();
            Application.s_targetFrameRate = -1;
            QuitRequested = false;
            LastOpenedUrl = null;
            Platform = RuntimePlatform.LinuxPlayer;
            AndroidJavaObject.TestStoragePermission = true;
            InternetReachability = NetworkReachability.NotReachable;
            LoggedExceptions.Clear();
        }

        private static bool IsRunning(MonoBehaviour in_behaviour)
        {
            return Object.IsAlive(in_behaviour) && in_behaviour.m_enabled && in_behaviour.m_enableCalled
                && in_behaviour.m_gameObject.activeInHierarchy;
        }

        private static void SendToStarted(MonoBehaviour[] in_behaviours, string in_message)
        {
            foreach (MonoBehaviour l_behaviour in in_behaviours)
            {
                if (l_behaviour.m_started && IsRunning(l_behaviour))
                {
                    Send(l_behaviour, in_message);
                }
            }
        }

        #endregion

        #region Messages

        /// <summary>Calls the script's method of that name (private too) if it has one; exceptions are logged, as Unity does.</summary>
        internal static object Send(MonoBehaviour in_behaviour, string in_message, params object[] in_arguments)
        {
            MethodInfo l_method = FindMessage(in_behaviour.GetType(), in_message, in_arguments.Length);
            if (l_method == null)
            {
                return null;
            }
            try
            {
                return l_method.Invoke(in_behaviour, in_arguments.Length == 0 ? null : in_arguments);
            }
            catch (TargetInvocationException l_exception)
            {
                Debug.LogException(l_exception.InnerException ?? l_exception);
            }
            return null;
        }

        private static MethodInfo FindMessage(Type in_type, string in_message, int in_argumentCount)
        {
            Dictionary<string, MethodInfo> l_methods;
            if (!s_messages.TryGetValue(in_type, out l_methods))
            {
                l_methods = new Dictionary<string, MethodInfo>();
                s_messages[in_type] = l_methods;
            }
            string l_key = in_message + "/" + in_argumentCount;
            MethodInfo l_method;
            if (l_methods.TryGetValue(l_key, out l_method))
            {
                return l_method;
            }
            for (Type l_type = in_type; l_type != null && l_type != typeof(MonoBehaviour) && l_method == null; l_type = l_type.BaseType)
            {
                foreach (MethodInfo l_candidate in l_type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (l_candidate.Name == in_message && !l_candidate.IsGenericMethod && l_candidate.GetParameters().Length == in_argumentCount)
                    {
                        l_method = l_candidate;
                        break;
                    }
                }
            }
            l_methods[l_key] = l_method;
            return l_method;
        }

        #endregion

        #region Objects and life cycle

        internal static void Register(GameObject in_object)
        {
            s_gameObjects.Add(in_object);
        }

        /// <summary>Takes a built hierarchy out of the scene and makes it an asset: no life cycle, not found, kept across loads.</summary>
        internal static void MakeAsset(GameObject in_object)
        {
            in_object.m_isAsset = true;
            s_gameObjects.Remove(in_object);
            foreach (Component l_component in in_object.m_components)
            {
                MonoBehaviour l_behaviour = l_component as MonoBehaviour;
                if (l_behaviour != null)
                {
                    s_behaviours.Remove(l_behaviour);
                }
            }
            foreach (Transform l_child in in_object.transform)
            {
                MakeAsset(l_child.gameObject);
            }
        }

        internal static void Register(MonoBehaviour in_behaviour)
        {
            s_behaviours.Add(in_behaviour);
        }

        /// <summary>The live scene objects (active or not), in creation order.</summary>
        internal static List<GameObject> SceneObjects()
        {
            return s_gameObjects;
        }

        /// <summary>The live components (or game objects) of a type on objects active in the hierarchy.</summary>
        internal static IEnumerable<Object> ActiveSceneObjects(Type in_type)
        {
            List<Object> l_found = new List<Object>();
            foreach (GameObject l_object in s_gameObjects)
            {
                if (!Object.IsAlive(l_object) || !l_object.activeInHierarchy)
                {
                    continue;
                }
                if (in_type.IsInstanceOfType(l_object))
                {
                    l_found.Add(l_object);
                }
                foreach (Component l_component in l_object.m_components)
                {
                    if (in_type.IsInstanceOfType(l_component) && Object.IsAlive(l_component))
                    {
                        l_found.Add(l_component);
                    }
                }
            }
            return l_found;
        }

        /// <summary>Awake (once) then OnEnable for a script on an active object; held back while a scene is being built.</summary>
        internal static void ActivateBehaviour(MonoBehaviour in_behaviour)
        {
            if (s_buildingScene)
            {
                s_deferred.Add(in_behaviour);
                return;
            }
            if (!Object.IsAlive(in_behaviour) || !in_behaviour.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (!in_behaviour.m_awoken)
            {
                in_behaviour.m_awoken = true;
                Send(in_behaviour, "Awake");
            }
            if (in_behaviour.m_enabled && !in_behaviour.m_enableCalled && Object.IsAlive(in_behaviour)
                && in_behaviour.m_gameObject.activeInHierarchy)
            {
                in_behaviour.m_enableCalled = true;
                Send(in_behaviour, "OnEnable");
            }
        }

        internal static void DisableBehaviour(MonoBehaviour in_behaviour)
        {
            if (in_behaviour.m_enableCalled)
            {
                in_behaviour.m_enableCalled = false;
                Send(in_behaviour, "OnDisable");
            }
        }

        /// <summary>Runs the life cycle of the scripts under an object that has just become active.</summary>
        internal static void Activate(GameObject in_object)
        {
            if (!in_object.activeInHierarchy)
            {
                return;
            }
            List<MonoBehaviour> l_behaviours = new List<MonoBehaviour>();
            CollectBehaviours(in_object, l_behaviours, true);
            foreach (MonoBehaviour l_behaviour in l_behaviours)
            {
                ActivateBehaviour(l_behaviour);
            }
        }

        /// <summary>OnDisable for the scripts under an object that has just become inactive; their coroutines stop.</summary>
        internal static void Deactivate(GameObject in_object)
        {
            List<MonoBehaviour> l_behaviours = new List<MonoBehaviour>();
            CollectBehaviours(in_object, l_behaviours, true);
            foreach (MonoBehaviour l_behaviour in l_behaviours)
            {
                StopCoroutine(l_behaviour, null, null);
                DisableBehaviour(l_behaviour);
            }
        }

        /// <summary>The scripts on the object and its descendants; with in_activeOnly, not under children that are themselves inactive.</summary>
        private static void CollectBehaviours(GameObject in_object, List<MonoBehaviour> in_found, bool in_activeOnly)
        {
            foreach (Component l_component in in_object.m_components)
            {
                if (l_component is MonoBehaviour)
                {
                    in_found.Add((MonoBehaviour)l_component);
                }
            }
            foreach (Transform l_child in in_object.m_transform.m_children)
            {
                if (!in_activeOnly || l_child.m_gameObject.m_activeSelf)
                {
                    CollectBehaviours(l_child.m_gameObject, in_found, in_activeOnly);
                }
            }
        }

        internal static void QueueDestroy(Object in_object)
        {
            if (Object.IsAlive(in_object) && !s_pendingDestroy.Contains(in_object))
            {
                s_pendingDestroy.Add(in_object);
            }
        }

        private static void ProcessDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] l_objects = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object l_object in l_objects)
                {
                    DestroyNow(l_object);
                }
            }
        }

        /// <summary>Destroys now: OnDisable and OnDestroy on the scripts, then the object (with its children) is gone.</summary>
        internal static void DestroyNow(Object in_object)
        {
            if (!Object.IsAlive(in_object) || s_dying.Contains(in_object))
            {
                return;
            }
            GameObject l_gameObject = in_object as GameObject;
            Component l_component = in_object as Component;
            if (l_gameObject != null)
            {
                DestroyGameObject(l_gameObject);
            }
            else if (l_component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + l_component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (l_component != null)
            {
                s_dying.Add(l_component);
                MonoBehaviour l_behaviour = l_component as MonoBehaviour;
                if (l_behaviour != null)
                {
                    StopCoroutine(l_behaviour, null, null);
                    DisableBehaviour(l_behaviour);
                    if (l_behaviour.m_awoken)
                    {
                        Send(l_behaviour, "OnDestroy");
                    }
                    s_behaviours.Remove(l_behaviour);
                }
                if (l_component.m_gameObject != null)
                {
                    l_component.m_gameObject.m_components.Remove(l_component);
                }
                l_component.m_destroyed = true;
                s_dying.Remove(l_component);
            }
            else
            {
                in_object.m_destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject in_object)
        {
            List<GameObject> l_objects = new List<GameObject>();
            CollectObjects(in_object, l_objects);
            foreach (GameObject l_object in l_objects)
            {
                s_dying.Add(l_object);
            }
            List<MonoBehaviour> l_behaviours = new List<MonoBehaviour>();
            CollectBehaviours(in_object, l_behaviours, false);
            foreach (MonoBehaviour l_behaviour in l_behaviours)
            {
                StopCoroutine(l_behaviour, null, null);
                DisableBehaviour(l_behaviour);
            }
            foreach (MonoBehaviour l_behaviour in l_behaviours)
            {
                if (l_behaviour.m_awoken && !l_behaviour.m_destroyed)
                {
                    Send(l_behaviour, "OnDestroy");
                }
            }
            in_object.m_transform.AttachTo(null);
            foreach (GameObject l_object in l_objects)
            {
                foreach (Component l_component in l_object.m_components)
                {
                    if (l_component is MonoBehaviour)
                    {
                        s_behaviours.Remove((MonoBehaviour)l_component);
                    }
                    l_component.m_destroyed = true;
                }
                s_gameObjects.Remove(l_object);
                s_dying.Remove(l_object);
                l_object.m_destroyed = true;
            }
        }

        private static void CollectObjects(GameObject in_object, List<GameObject> in_found)
        {
            in_found.Add(in_object);
            foreach (Transform l_child in in_object.m_transform.m_children)
            {
                CollectObjects(l_child.m_gameObject, in_found);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour in_owner, IEnumerator in_routine)
        {
            if (in_routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!Object.IsAlive(in_owner) || !in_owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + in_owner.name + "' is inactive!");
                return null;
            }
            Coroutine l_coroutine = new Coroutine(in_owner, in_routine);
            s_coroutines.Add(l_coroutine);
            Step(l_coroutine);
            return l_coroutine;
        }

        /// <summary>Stops the owner's coroutine given by handle or by routine, or all of the owner's when both are null.</summary>
        internal static void StopCoroutine(MonoBehaviour in_owner, Coroutine in_coroutine, IEnumerator in_routine)
        {
            foreach (Coroutine l_coroutine in s_coroutines)
            {
                if (l_coroutine.m_owner != in_owner)
                {
                    continue;
                }
                bool l_all = in_coroutine == null && in_routine == null;
                if (l_all || l_coroutine == in_coroutine || (in_routine != null && l_coroutine.m_routine == in_routine))
                {
                    l_coroutine.m_done = true;
                }
            }
        }

        /// <summary>Advances a coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine in_coroutine)
        {
            while (!in_coroutine.m_done)
            {
                IEnumerator l_top = in_coroutine.m_stack.Peek();
                bool l_more;
                try
                {
                    l_more = l_top.MoveNext();
                }
                catch (Exception l_exception)
                {
                    Debug.LogException(l_exception);
                    in_coroutine.m_done = true;
                    return;
                }
                if (in_coroutine.m_done)
                {
                    return;
                }
                if (!l_more)
                {
                    in_coroutine.m_stack.Pop();
                    if (in_coroutine.m_stack.Count == 0)
                    {
                        in_coroutine.m_done = true;
                    }
                    continue;
                }
                object l_yielded = l_top.Current;
                IEnumerator l_nested = l_yielded as IEnumerator;
                if (l_nested != null)
                {
                    in_coroutine.m_stack.Push(l_nested);
                    continue;
                }
                in_coroutine.m_waitFrame = Time.frameCount;
                in_coroutine.m_waitOn = null;
                if (l_yielded is WaitForSeconds)
                {
                    in_coroutine.m_waitKind = Coroutine.WaitKind.Seconds;
                    in_coroutine.m_waitUntil = Time.s_time + ((WaitForSeconds)l_yielded).m_seconds;
                }
                else if (l_yielded is WaitForEndOfFrame)
                {
                    in_coroutine.m_waitKind = Coroutine.WaitKind.EndOfFrame;
                }
                else if (l_yielded is Coroutine)
                {
                    in_coroutine.m_waitKind = Coroutine.WaitKind.Coroutine;
                    in_coroutine.m_waitOn = (Coroutine)l_yielded;
                }
                else
                {
                    // A yielded object of any other type resumes on the next frame here, where
                    // Unity would hold a coroutine on a WaitForFixedUpdate until after the next
                    // FixedUpdate, or on an AsyncOperation until it is done.
                    in_coroutine.m_waitKind = Coroutine.WaitKind.NextFrame;
                }
                return;
            }
        }

        private static bool IsReady(Coroutine in_coroutine, bool in_endOfFrame)
        {
            switch (in_coroutine.m_waitKind)
            {
                case Coroutine.WaitKind.EndOfFrame:
                    // End-of-frame waits resume right after LateUpdate, since no rendering takes
                    // place here; Unity resumes them only after the frame has been rendered.
                    return in_endOfFrame;
                case Coroutine.WaitKind.Seconds:
                    return !in_endOfFrame && Time.frameCount > in_coroutine.m_waitFrame && Time.s_time >= in_coroutine.m_waitUntil - 1e-6;
                case Coroutine.WaitKind.Coroutine:
                    return !in_endOfFrame && in_coroutine.m_waitOn.m_done;
                default:
                    return !in_endOfFrame && Time.frameCount > in_coroutine.m_waitFrame;
            }
        }

        private static void ResumeCoroutines(bool in_endOfFrame)
        {
            foreach (Coroutine l_coroutine in s_coroutines.ToArray())
            {
                if (l_coroutine.m_done)
                {
                    continue;
                }
                if (!Object.IsAlive(l_coroutine.m_owner) || !l_coroutine.m_owner.m_gameObject.activeInHierarchy)
                {
                    l_coroutine.m_done = true;
                    continue;
                }
                if (IsReady(l_coroutine, in_endOfFrame))
                {
                    Step(l_coroutine);
                }
            }
            s_coroutines.RemoveAll(l_coroutine => l_coroutine.m_done);
        }

        #endregion

        #region Scenes

        /// <summary>SceneManager.LoadScene: at the end of the frame inside a frame (or while a scene is built), else at once.</summary>
        internal static void LoadScene(string in_name, LoadSceneMode in_mode)
        {
            // Unity always completes LoadScene in the next frame. Here a call made during a frame,
            // or while another load is running, is held until the end of the current frame or
            // load, and a later call replaces an earlier one that is still waiting.
            if (s_inFrame || s_loadingScene)
            {
                s_pendingScene = in_name;
                s_pendingMode = in_mode;
                return;
            }
            LoadSceneNow(in_name, in_mode);
            // Outside a frame the load happens at once, unlike Unity. A load asked for while that
            // scene is built, or by the Awake or OnEnable of its scripts, follows directly, up to
            // 8 in a row; a ninth stays pending until the end of the next Frame.
            for (int i = 0; i < k_maxChainedSceneLoads && s_pendingScene != null; i++)
            {
                string l_next = s_pendingScene;
                s_pendingScene = null;
                LoadSceneNow(l_next, s_pendingMode);
            }
        }

        /// <summary>
        /// Destroys the current scene's root objects (not those kept on load), makes the named scene
        /// active and has the host build it; the scripts added while it is built get Awake and
        /// OnEnable once it is whole, as Unity does for a loaded scene.
        /// </summary>
        private static void LoadSceneNow(string in_name, LoadSceneMode in_mode)
        {
            s_loadingScene = true;
            try
            {
                ProcessDestroys();
                if (in_mode == LoadSceneMode.Single)
                {
                    foreach (GameObject l_object in s_gameObjects.ToArray())
                    {
                        if (Object.IsAlive(l_object) && l_object.m_transform.m_parent == null && !l_object.m_dontDestroyOnLoad)
                        {
                            DestroyNow(l_object);
                        }
                    }
                    s_activeScene = in_name;
                    if (!s_sceneNames.Contains(in_name))
                    {
                        s_sceneNames.Add(in_name);
                    }
                }
                // Unity writes nothing to the log when a scene loads, but this stub prints the
                // scene's name on every load, additive ones included.
                Debug.Log("Scene " + in_name);
                if (SceneBuilder == null)
                {
                    return;
                }
                s_buildingScene = true;
                try
                {
                    SceneBuilder(in_name);
                }
                catch (Exception l_exception)
                {
                    Debug.LogException(l_exception);
                }
                finally
                {
                    s_buildingScene = false;
                }
                MonoBehaviour[] l_deferred = s_deferred.ToArray();
                s_deferred.Clear();
                foreach (MonoBehaviour l_behaviour in l_deferred)
                {
                    ActivateBehaviour(l_behaviour);
                }
            }
            finally
            {
                s_loadingScene = false;
            }
        }

        #endregion
    }
}
