/// <summary>
/// Hand activity kinds; RINGS is the only one, so COUNT equals one.
/// </summary>
public enum HandActivityType
{
    RINGS,
    COUNT
}
