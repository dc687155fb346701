/// <summary>
/// Outcomes that IFlowAction.Execute returns; COUNT bounds the range.
/// </summary>
public enum FlowActionResult
{
    NO_ACTION = 0,
    NOT_EXECUTED,
    EXECUTED_PARTIAL,
    EXECUTED,
    EXECUTED_EXCLUSIVE,
    COUNT
}
