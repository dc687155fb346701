/// <summary>
/// Maps each game activity type to the flow state type that hosts it. NAILS maps to the hand state,
/// and any activity without a case returns FlowStateType.COUNT.
/// </summary>
public static class SpookFlowStateTypeUtils
{
    public static FlowStateType GetFlowStateTypeForActivityType( Game.ActivityType in_type )
    {
        switch( in_type )
        {
        case Game.ActivityType.SALON:	return FlowStateType.HAIR_SALON_MAIN;
        case Game.ActivityType.DRESSUP:	return FlowStateType.DRESSUP_MAIN;
        case Game.ActivityType.MAKEUP:	return FlowStateType.MAKEUP_MAIN;
        case Game.ActivityType.NAILS:	return FlowStateType.NAILS_HAND;
        case Game.ActivityType.EVENT:	return FlowStateType.EVENT_MAIN;

        default: return FlowStateType.COUNT;
        }
    }
}
