using System.Collections.Generic;

namespace LordeRix
{
    /// <summary>
    /// The table behind an FSM: the states by id and name, and each action as a move from one
    /// state to another. Subclasses fill it in their constructor.
    /// </summary>
    public class FSMDescriptor
    {
        private struct Transition
        {
            public string Name;
            public int FromState;
            public int ToState;
        }

        private readonly Dictionary<int, string> m_stateNames = new Dictionary<int, string>();
        private readonly Dictionary<int, List<Transition>> m_transitions = new Dictionary<int, List<Transition>>();

        public FSMDescriptor()
        {
        }

        protected void AddStateInfo(int in_id, string in_name)
        {
            m_stateNames[in_id] = in_name;
        }

        /// <summary>
        /// One action may be listed several times, from different source states.
        /// </summary>
        protected void AddTransitionInfo(int in_actionId, string in_name, int in_fromState, int in_toState)
        {
            List<Transition> transitions;
            if (!m_transitions.TryGetValue(in_actionId, out transitions))
            {
                transitions = new List<Transition>();
                m_transitions.Add(in_actionId, transitions);
            }

            transitions.Add(new Transition { Name = in_name, FromState = in_fromState, ToState = in_toState });
        }

        public string GetStateName(int in_state)
        {
            string name;
            return m_stateNames.TryGetValue(in_state, out name) ? name : in_state.ToString();
        }

        /// <summary>
        /// Finds where in_action leads from in_fromState; false when it is not a transition from
        /// that state.
        /// </summary>
        public bool TryGetTransition(int in_action, int in_fromState, out int out_toState, out string out_actionName)
        {
            List<Transition> transitions;
            if (m_transitions.TryGetValue(in_action, out transitions))
            {
                for (int i = 0; i < transitions.Count; ++i)
                {
                    if (transitions[i].FromState == in_fromState)
                    {
                        out_toState = transitions[i].ToState;
                        out_actionName = transitions[i].Name;
                        return true;
                    }
                }
            }

            out_toState = in_fromState;
            out_actionName = in_action.ToString();
            return false;
        }
    }
}
