/*
 * Starts an Animator state from a random point in its cycle on first entry, so animators sharing
 * the state play out of step.
 */
using UnityEngine;

namespace LordeRix
{
    public class AnimationStateStaggerMecanimBehaviour : StateMachineBehaviour
    {
        private bool m_hasStaggered;

        public override void OnStateEnter(Animator in_animator, AnimatorStateInfo in_stateInfo, int in_layerIndex)
        {
            if (!m_hasStaggered)
            {
                // Float Range includes both ends; a value of 0.4 replays the state 40% of the way
                // through.
                float normalisedRandomValue = UnityEngine.Random.Range(0.0f, 1.0f);
                in_animator.Play(in_stateInfo.shortNameHash, in_layerIndex, normalisedRandomValue);

                m_hasStaggered = true;
            }
        }
    }
}
