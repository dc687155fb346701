/// <summary>
/// Defines when the curtain animation is played
/// </summary>
public enum CurtainBehaviour
{
    /// <summary>
    /// The order of values matches the order in which the scene change happens relative to the
    /// curtain.
    /// </summary>
    CHANGE_BEFORE = 0,//Plays curtain animation then changes the scene
    CHANGE_DURING,//Changes scene during curtain animation
    CHANGE_AFTER//Changes scene after curtain animation plays
}
