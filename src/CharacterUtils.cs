/// <summary>
/// Extension methods that map each Characters value to a string: a fixed lowercase name, a full or
/// short display name looked up through the LocalisationService that GlobalDirector returns, and a
/// default colour gradient name. Each method switches over the same eight characters. The two
/// display-name methods need that service to be registered before they are called. The name and
/// display-name methods throw NotSupportedException for any value outside the eight cases, while
/// the gradient method falls back to "Black" instead.
/// </summary>
public static class CharacterUtils
{
    public static string CharacterToName(this Characters in_character)
    {
        switch (in_character)
        {
            case Characters.ARI:
                return "ari";
            case Characters.CLAWDEEN:
                return "clawdeen";
            case Characters.CLEO:
                return "cleo";
            case Characters.DRACULAURA:
                return "draculaura";
            case Characters.FRANKIE:
                return "frankie";
            case Characters.LAGOONA:
                return "lagoona";
            case Characters.SILVI:
                return "silvi";
            case Characters.TWYLA:
                return "twyla";
            default:
                // Reached by any value that has no case, such as an integer cast to Characters.
                // The message shows that value as the enum formats it.
                throw new System.NotSupportedException(string.Format("'{0}' is not a supported Character", in_character));
        }
    }

    /// <summary>
    /// Looks the service up again on every call, then picks a localisation key per character. The
    /// key is not always the full name: Draculaura uses "TEXT_CHARACTER_DRACU", so these keys must
    /// stay in step with the localisation data.
    /// </summary>
    public static string CharacterToDisplayName(this Characters in_character)
    {
        // The lookup runs before the switch, so an unsupported value still queries the service
        // before it throws.
        LordeRix.LocalisationService localisation = LordeRix.GlobalDirector.Service<LordeRix.LocalisationService>();

        switch (in_character)
        {
            case Characters.ARI:
                return localisation.GetLocalisedText("TEXT_CHARACTER_ARI");
            case Characters.CLAWDEEN:
                return localisation.GetLocalisedText("TEXT_CHARACTER_CLAWDEEN");
            case Characters.CLEO:
                return localisation.GetLocalisedText("TEXT_CHARACTER_CLEO");
            case Characters.DRACULAURA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_DRACU");
            case Characters.FRANKIE:
                return localisation.GetLocalisedText("TEXT_CHARACTER_FRANKIE");
            case Characters.LAGOONA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_LAGOONA");
            case Characters.SILVI:
                return localisation.GetLocalisedText("TEXT_CHARACTER_SILVI");
            case Characters.TWYLA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_TWYLA");
            default:
                throw new System.NotSupportedException(string.Format("'{0}' is not a supported Character", in_character));
        }
    }

    /// <summary>
    /// Works like CharacterToDisplayName, but each key carries a "_SHORT" suffix, for example
    /// "TEXT_CHARACTER_CLEO_SHORT" for Cleo.
    /// </summary>
    public static string CharacterToShortDisplayName(this Characters in_character)
    {
        LordeRix.LocalisationService localisation = LordeRix.GlobalDirector.Service<LordeRix.LocalisationService>();

        switch (in_character)
        {
            case Characters.ARI:
                return localisation.GetLocalisedText("TEXT_CHARACTER_ARI_SHORT");
            case Characters.CLAWDEEN:
                return localisation.GetLocalisedText("TEXT_CHARACTER_CLAWDEEN_SHORT");
            case Characters.CLEO:
                return localisation.GetLocalisedText("TEXT_CHARACTER_CLEO_SHORT");
            case Characters.DRACULAURA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_DRACU_SHORT");
            case Characters.FRANKIE:
                return localisation.GetLocalisedText("TEXT_CHARACTER_FRANKIE_SHORT");
            case Characters.LAGOONA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_LAGOONA_SHORT");
            case Characters.SILVI:
                return localisation.GetLocalisedText("TEXT_CHARACTER_SILVI_SHORT");
            case Characters.TWYLA:
                return localisation.GetLocalisedText("TEXT_CHARACTER_TWYLA_SHORT");
            default:
                throw new System.NotSupportedException(string.Format("'{0}' is not a supported Character", in_character));
        }
    }

    /// <summary>
    /// Unlike the other methods, this one never throws. An unknown value returns "Black", the same
    /// result as Cleo, Draculaura and Frankie.
    /// </summary>
    public static string CharacterToDefaultColourGradientName(this Characters in_character)
    {
        switch (in_character)
        {
            case Characters.ARI:
                return "Magenta";
            case Characters.CLAWDEEN:
                return "Brown";
            case Characters.CLEO:
                return "Black";
            case Characters.DRACULAURA:
                return "Black";
            case Characters.FRANKIE:
                return "Black";
            case Characters.LAGOONA:
                return "Yellow";
            case Characters.SILVI:
                return "Blue";
            case Characters.TWYLA:
                return "Purple";
            default:
                return "Black";
        }
    }
}
