using System;
using UnityEngine;

namespace LordeRix {
    /// <summary>
    /// Sequence calls Start when the step is reached and Update while it is active. It polls
    /// HasFinished to drop the step and to release a following AFTER_PREVIOUS step.
    /// </summary>
    public abstract class SequenceStep {
        /// <summary>
        /// Constructor
        /// </summary>
        protected SequenceStep() {
        }

        public abstract SequenceStepData.StepStartMode GetStartMode();

        /// <summary>
        /// Starts the sequence step
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Stops the sequence step
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// Skips to the end of the sequence step
        /// </summary>
        public abstract void Skip();

        /// <summary>
        /// Updates the sequence step
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Returns wether the sequence step has finished
        /// </summary>
        public abstract bool HasFinished();
    }

    /// <summary>
    /// Data class containing all the information about a particular step in a sequence
    /// </summary>
    public abstract class SequenceStepData {
        /// <summary>
        /// NONE and COUNT are sentinels. COUNT equals the number of real values.
        /// </summary>
        public enum StepType {
            NONE = -1,
            TRANSFORM = 0,
            COUNT,
        };

        /// <summary>
        /// AFTER_PREVIOUS waits for the preceding step to finish. WITH_PREVIOUS starts together
        /// with it.
        /// </summary>
        public enum StepStartMode {
            NONE = -1,
            AFTER_PREVIOUS = 0,
            WITH_PREVIOUS = 1,
            COUNT,
        };

        public StepType Type = StepType.NONE;
        public StepStartMode StartMode = StepStartMode.NONE;

        public SequenceStepData(StepType in_type, StepStartMode in_startMode) {
            Type = in_type;
            StartMode = in_startMode;
        }
    }
}
