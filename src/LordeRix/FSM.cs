using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// A table-driven state machine. The descriptor lists the states and the actions between
    /// them; the owner binds a start and an update delegate to each state. An action fires only
    /// from its source state, and entering a state calls its start delegate at once.
    /// </summary>
    public class FSM<TDescriptor> where TDescriptor : FSMDescriptor, new()
    {
        private class StateBinding
        {
            public Action OnStart;
            public Action OnUpdate;
        }

        /// <summary>
        /// The current state before Start (the NONE value of the game's state enums).
        /// </summary>
        private const int k_noState = -1;

        private readonly string m_name;
        private readonly bool m_verbose;
        private readonly TDescriptor m_descriptor = new TDescriptor();
        private readonly Dictionary<int, StateBinding> m_bindings = new Dictionary<int, StateBinding>();
        private int m_firstState = k_noState;
        private int m_initialState = k_noState;
        private int m_currentState = k_noState;

        public FSM(string in_name, bool in_verbose = false)
        {
            m_name = in_name;
            m_verbose = in_verbose;
        }

        /// <summary>
        /// Either delegate may be null. Start enters the state bound with in_isInitial, or the
        /// first state bound when none is.
        /// </summary>
        public void AddStateBinding(int in_state, Action in_onStart, Action in_onUpdate, bool in_isInitial = false)
        {
            m_bindings[in_state] = new StateBinding { OnStart = in_onStart, OnUpdate = in_onUpdate };

            if (m_firstState == k_noState)
            {
                m_firstState = in_state;
            }

            if (in_isInitial)
            {
                m_initialState = in_state;
            }
        }

        public void Start()
        {
            EnterState(m_initialState != k_noState ? m_initialState : m_firstState);
        }

        /// <summary>
        /// Moves along the action's transition if the machine is in its source state; otherwise
        /// nothing happens.
        /// </summary>
        public void ExecuteAction(int in_action)
        {
            int toState;
            string actionName;
            if (!m_descriptor.TryGetTransition(in_action, m_currentState, out toState, out actionName))
            {
                if (m_verbose)
                {
                    Debug.Log(string.Format("FSM {0}: action {1} ignored in state {2}", m_name, in_action, m_descriptor.GetStateName(m_currentState)));
                }

                return;
            }

            if (m_verbose)
            {
                Debug.Log(string.Format("FSM {0}: {1} --{2}--> {3}", m_name, m_descriptor.GetStateName(m_currentState), actionName, m_descriptor.GetStateName(toState)));
            }

            EnterState(toState);
        }

        public int GetCurrentState()
        {
            return m_currentState;
        }

        /// <summary>
        /// Calls the current state's update delegate.
        /// </summary>
        public void UpdateFSM()
        {
            StateBinding binding;
            if (m_bindings.TryGetValue(m_currentState, out binding) && binding.OnUpdate != null)
            {
                binding.OnUpdate();
            }
        }

        private void EnterState(int in_state)
        {
            m_currentState = in_state;

            StateBinding binding;
            if (m_bindings.TryGetValue(in_state, out binding) && binding.OnStart != null)
            {
                binding.OnStart();
            }
        }
    }
}
