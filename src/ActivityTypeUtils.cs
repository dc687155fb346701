/*
 * Extension methods that turn a Game.ActivityType into the strings other code looks up: a scene
 * name, a reward category name and an icon sprite key.
 */
using System;

public static class ActivityTypeUtils
{
    public static string ToSceneName(this Game.ActivityType activityType)
    {
        // The enum name is recased to a capital first letter and lower-case rest, so MAKEUP
        // becomes "Makeup" and DRESSUP becomes "Dressup".
        string sceneName = activityType.ToString();
        return sceneName.Substring(0, 1).ToUpperInvariant() + sceneName.Substring(1).ToLowerInvariant();
    }

    public static string ToRewardCategoryName(this Game.ActivityType activityType)
    {
        // Reward categories share the scene name, so DRESSUP gives "Dressup" here as well.
        return activityType.ToSceneName();
    }

    public static string ToSpriteKey(this Game.ActivityType activityType)
    {
        switch(activityType)
        {
            case Game.ActivityType.SALON: return "Icon_SalonHair01";
            case Game.ActivityType.MAKEUP: return "Icon_SalonMakeup01";
            case Game.ActivityType.NAILS: return "Icon_SalonNails01";
            case Game.ActivityType.DRESSUP: return "Icon_SalonDressup01";
            case Game.ActivityType.SELFIE: return "Icon_SalonSelfie01";
            case Game.ActivityType.EVENT: return "Icon_SalonEvent01";
            // Activity types without a mapped icon get an empty key rather than an exception.
            default: return String.Empty;
        }
    }
}
