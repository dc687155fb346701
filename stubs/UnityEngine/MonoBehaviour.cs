// Stand-in for UnityEngine (Unity engine): behaviours, scripts, scriptable objects, coroutines and
// the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A component that can be enabled or disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>Switching a script on or off on an active object calls its OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour l_behaviour = this as MonoBehaviour;
                if (l_behaviour != null && m_gameObject != null && m_gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.ActivateBehaviour(l_behaviour);
                    }
                    else
                    {
                        Engine.DisableBehaviour(l_behaviour);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// The base class of scripts. The engine calls their messages by name (Awake, OnEnable, Start,
    /// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause) and runs their
    /// coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_enableCalled;
        internal bool m_started;

        /// <summary>Runs the routine up to its first yield now, then each frame as its yields ask.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutine(this, null, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutine(this, null, null);
        }
    }

    /// <summary>A data asset that lives outside scenes.</summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>Base class of what a coroutine can yield to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    /// <summary>Waits until the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of routines (a yielded routine runs nested) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine
        }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal WaitKind m_waitKind;
        internal int m_waitFrame;
        internal double m_waitUntil;
        internal Coroutine m_waitOn;
        internal bool m_done;

        internal Coroutine(MonoBehaviour in_owner, IEnumerator in_routine)
        {
            m_owner = in_owner;
            m_routine = in_routine;
            m_stack.Push(in_routine);
        }
    }

    /// <summary>An asynchronous operation; here every operation is done at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }
    }

    /// <summary>The result of Resources.LoadAsync, loaded at once.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;

        public Object asset
        {
            get { return m_asset; }
        }
    }
}
