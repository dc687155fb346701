/*
 * Runs an ordered list of steps in groups. A step whose start mode is AFTER_PREVIOUS opens a new
 * group, and any other mode joins the running group. Start launches the first group and Update is
 * called each frame. Update drops finished steps, launches the next group once the step right
 * before it has finished, and then updates whatever is active.
 */
using System.Collections.Generic;

namespace LordeRix {
    public class Sequence {
        private LinkedList<SequenceStep> m_sequence = null;
        private LinkedList<SequenceStep> m_activeSteps = null;
        /// <summary>
        /// Points at the first step not yet started; null once every step has been started or after
        /// Stop.
        /// </summary>
        private LinkedListNode<SequenceStep> m_nextStep = null;

        public Sequence() {
            m_sequence = new LinkedList<SequenceStep>();
            m_activeSteps = new LinkedList<SequenceStep>();
            m_nextStep = null;
        }

        public void AddStep(SequenceStep in_stepToAdd) {
            if(in_stepToAdd != null) {
                m_sequence.AddLast(in_stepToAdd);
            }
        }

        /// <summary>
        /// Appends the other sequence's step objects themselves, so both sequences share those
        /// instances.
        /// </summary>
        public void AddSequence(Sequence in_sequenceToAdd) {
            if(in_sequenceToAdd != null) {
                for(LinkedListNode <SequenceStep> node = in_sequenceToAdd.m_sequence.First; node != null; node = node.Next) {
                    AddStep(node.Value);
                }
            }
        }

        public void Start() {
            if(m_sequence.Count > 0) {
                // Clears any previous run so a restart begins from the first step.
                Stop();
                m_nextStep = StartNextSteps(m_sequence.First, ref m_activeSteps);
            }
        }
    
        /// <summary>
        /// Only forgets the active steps and the next pointer; it does not call Stop on the steps.
        /// </summary>
        public void Stop() {
            m_activeSteps.Clear();
            m_nextStep = null;
        }

        public void SkipActiveStep() {
            for(LinkedListNode<SequenceStep> activeStepNode = m_activeSteps.First; activeStepNode != null; activeStepNode = activeStepNode.Next) {
                activeStepNode.Value.Skip();
            }
        }

        public void SkipAll() {
            for(LinkedListNode<SequenceStep> activeStepNode = m_activeSteps.First; activeStepNode != null; activeStepNode = activeStepNode.Next) {
                activeStepNode.Value.Skip();
            }

            // Steps that were never started are skipped too, from m_nextStep to the end of the
            // list.
            for(LinkedListNode<SequenceStep> nextStepNode = m_nextStep; nextStepNode != null; nextStepNode = nextStepNode.Next) {
                nextStepNode.Value.Skip();
            }
            this.Stop();
        }

        public void Update() {
            // Clean active steps that have finished
            for(LinkedListNode<SequenceStep> activeStepNode = m_activeSteps.First, followingNode; activeStepNode != null; activeStepNode = followingNode) {
                followingNode = activeStepNode.Next;
                if(activeStepNode.Value.HasFinished()) {
                    m_activeSteps.Remove(activeStepNode);
                }
            }

            // Add new steps if needed
            if(m_nextStep != null) {
                // Previous is never null here, because StartNextSteps always starts at least the
                // node it is given. Only that one step is checked, not the rest of its group.
                if(m_nextStep.Previous.Value.HasFinished()) {
                    m_nextStep = StartNextSteps(m_nextStep, ref m_activeSteps);
                }
            }

            // Update all the active steps
            for(LinkedListNode<SequenceStep> activeStepNode = m_activeSteps.First; activeStepNode != null; activeStepNode = activeStepNode.Next) {
                activeStepNode.Value.Update();
            }
        }

        public bool HasFinished() {
            return m_activeSteps.Count == 0 && m_nextStep == null;
        }

        /// <summary>
        /// Starts in_startStep unconditionally, then each following step until one that waits for
        /// its predecessor. Example: A(AFTER), B(WITH), C(AFTER) starts A and B and returns C.
        /// Reaching the end returns null.
        /// </summary>
        private LinkedListNode<SequenceStep> StartNextSteps(LinkedListNode<SequenceStep> in_startStep, ref LinkedList<SequenceStep> out_activeSteps) {
            bool firstStep = true;
            LinkedListNode<SequenceStep> step = in_startStep;
            //Start the steps until the next one has to wait for its previous step to terminate
            for(; step != null && (firstStep || step.Value.GetStartMode() != SequenceStepData.StepStartMode.AFTER_PREVIOUS); step = step.Next) {
                firstStep = false;
                step.Value.Start();
                out_activeSteps.AddLast(step.Value);
            }

            // Return the pointer to the next step to start
            return step;
        }
    }
}
