/*
 * Picks a random integer for each named Animator parameter on the first entry into a state, so
 * that transitions can choose between animation variants.
 */
using UnityEngine;

namespace LordeRix
{
    public class AnimationVariationChooser : StateMachineBehaviour
    {
        private bool m_hasPickedVariants;

        public string[] variationVariables;
        public int[] variationAmounts;

        public override void OnStateEnter(Animator in_animator, AnimatorStateInfo in_stateInfo, int in_layerIndex)
        {
            // Nothing is set when the lists are empty or differ in length; entry i of each list
            // belongs together.
            if (!m_hasPickedVariants && variationVariables.Length > 0 && variationVariables.Length == variationAmounts.Length)
            {
                for (int i = 0; i < variationVariables.Length; ++i)
                {
                    // Integer Range excludes the maximum, so an amount of 3 yields 0, 1 or 2.
                    in_animator.SetInteger(variationVariables[i], UnityEngine.Random.Range(0, variationAmounts[i]));
                    in_animator.SetInteger(variationVariables[i], UnityEngine.Random.Range(0, variationAmounts[i]));
                }

                m_hasPickedVariants = true;
            }

        }

    }
}
