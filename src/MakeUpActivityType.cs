/// <summary>
/// Activity kinds and categories whose same-named members differ in value (EYESHADOW is 0 in one
/// and 2 in the other), so don't cast between them.
/// </summary>
public enum MakeUpActivityType
{
    EYESHADOW,
    EYELASHES,
    EYELINER,
    CONTACTS,
    EYEBROWS,
    LIPSTICK_COLOUR,
    LIPSTICK_PATTERN,
    STICKERS
}

public enum MakeUpCategory
{
    EYELASHES = 0,
    CONTACTS,
    EYESHADOW,
    EYELINER,
    EYEBROWS,
    LIPSTICK,
    COUNT
}
