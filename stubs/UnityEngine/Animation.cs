// Stand-in for UnityEngine (Unity engine): Animator (parameters and the state asked for are kept; no animation runs), AnimatorStateInfo and StateMachineBehaviour.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// What an animator layer is playing.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private int m_shortNameHash;

        internal AnimatorStateInfo(int in_shortNameHash)
        {
            m_shortNameHash = in_shortNameHash;
        }

        public int shortNameHash
        {
            get { return m_shortNameHash; }
        }
    }

    /// <summary>
    /// A state machine animator. There are no controllers or clips here: the parameters set and
    /// the states asked for are kept and read back, and nothing moves.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> m_integers = new Dictionary<int, int>();
        private readonly Dictionary<int, int> m_layerStates = new Dictionary<int, int>();
        private readonly Dictionary<int, float> m_layerTimes = new Dictionary<int, float>();

        /// <summary>Unity's name hash (CRC-32 of the UTF-8 name).</summary>
        public static int StringToHash(string name)
        {
            return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? string.Empty));
        }

        /// <summary>Always true: the stand-in animator needs no controller to take parameters.</summary>
        public bool isInitialized
        {
            get { return true; }
        }

        public void SetBool(string name, bool value)
        {
            m_bools[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            m_bools[id] = value;
        }

        public bool GetBool(string name)
        {
            bool l_value;
            return m_bools.TryGetValue(StringToHash(name), out l_value) && l_value;
        }

        public void SetInteger(string name, int value)
        {
            m_integers[StringToHash(name)] = value;
        }

        /// <summary>Records the state asked for on a layer, from a normalised time.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_layerStates[layer] = stateNameHash;
            m_layerTimes[layer] = normalizedTime;
        }
    }

    /// <summary>
    /// A script on an animator state. No states run in the stand-in, so its callbacks are not called.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
