/*
 * Holds the data for one transform step: which transform property to change, the start and end
 * values, duration, iterations, easing and time channel. The target transform is stored as a
 * sibling index plus a slash-separated name path built by SetTransform. Each step defaults to
 * starting after the previous one.
 */
using UnityEngine;

namespace LordeRix {
    /// <summary>
    /// Sequence step that allows to perform a set of transformations for a period of time (uses an easing)
    /// </summary>
    public class TransformStepData : SequenceStepData {
        public enum Target {
            NONE = -1,
            POSITION_LOCAL = 0,
            POSITION_ABSOLUTE = 1,
            ROTATION_LOCAL = 2,
            ROTATION_ABSOLUTE = 3,
            SCALE = 4,
            COUNT,
        };

        public Target TransformTarget = Target.NONE;
        public int SiblingIndex = 0;
        public string NamePath = string.Empty;

        public bool HasStartValue = false;
        public bool StartAsOffset = false;
        public bool EndAsOffset = false;
        public TimeChannel TimeChannel = TimeChannel.GAME;
        public float Duration = 0.0f;
        public int IterationsCount = 0;
        public Vector3 StartVectorValue = Vector3.zero;
        public Vector3 EndVectorValue = Vector3.zero;
        public Quaternion StartQuatValue = Quaternion.identity;
        public Quaternion EndQuatValue = Quaternion.identity;
        public EasingType EasingType = EasingType.COUNT;
        public EasingOption EasingOption = EasingOption.COUNT;

        public TransformStepData() : base(StepType.TRANSFORM, StepStartMode.AFTER_PREVIOUS) {
        }

        /// <summary>
        /// Both transforms must be non-null, or nothing is recorded.
        /// </summary>
        public void SetTransform(Transform in_transform, Transform in_root) {
            if(in_transform != null && in_root != null) {
                SiblingIndex = in_transform.GetSiblingIndex();
                NamePath = in_transform.name;
                // Prepends each ancestor's name up to and including in_root, compared by instance
                // id. Example: for R > A > B with root R, the path is "R/A/B". If in_root is not
                // an ancestor, the walk continues to the top of the hierarchy.
                for(Transform parent = in_transform.parent; parent != null; parent = (parent.GetInstanceID() != in_root.GetInstanceID() ? parent.parent : null)) {
                    NamePath = string.Format("{0}/{1}", parent.name, NamePath);
                }
            }
        }
    }
}
