/// <summary>
/// Defines the state transition progress of a flow element. Each state activation stage
/// should use this to determine what to do during a flow state; for example while a
/// UI panel is animating in, it should return IN_PROGRESS until the animation is
/// complete; once completed it should return COMPLETE, and return ERROR should
/// there have been an error during the animation.
/// </summary>
public enum FlowStateProgress
{
    /// <summary>
    /// The flow element does not have anything relevant to do, and should
    /// be ignored in the context of this part of the transition.
    /// </summary>
    NONE = 0,

    /// <summary>
    /// The flow element is performing an action, and will return this value until
    /// the activity is completed, upon which it should begin returning COMPLETE.
    /// </summary>
    IN_PROGRESS,

    /// <summary>
    /// The flow element has completed an activity and transition stage, and should
    /// perform no more actions. It must wait until the next transition stage before
    /// returning IN_PROGRESS to start another activity.
    /// </summary>
    COMPLETE,

    /// <summary>
    /// The flow element has encounter an error during an activity, and should
    /// perform nothing during future transition stages until set back to normal.
    /// </summary>
    ERROR,

    /// <summary>
    /// Value for range checking only.
    /// </summary>
    COUNT
}
