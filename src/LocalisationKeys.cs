/// <summary>
/// Constant string keys for localised text, grouped as generic labels (cost, free, buy, upgrade,
/// level, currency), mission descriptions, race tutorial prompts, power-up names and descriptions,
/// and tilt on/off labels. Lookups match the string values exactly, including case, not the
/// constant names. Several values differ from their names: k_loseTipKey holds "LABEL_WIN_TIP" while
/// k_winTipKey holds "LABEL_WIN_TIP3", k_destroyBallerinaWithCloverMissionKey ends in "MAGNETIZER",
/// and k_leaderboardElementKey starts with mixed-case "Label_".
/// </summary>
public static class LocalisationKeys
{
	public const string k_emptyKey = "LABEL_EMPTY";
	public const string k_costKey = "LABEL_COST";
	public const string k_freeKey = "LABEL_COST_FREE";
    public const string k_buyKey = "LABEL_BUY";
    public const string k_upgradeKey = "LABEL_UPGRADE";
	public const string k_levelKey = "LABEL_LEVEL";
    public const string k_currencyKey = "LABEL_CURRENCY";
	public const string k_missionPopupKey = "MISSION_POPUP";
	public const string k_leaderboardElementKey = "Label_LEADERBOARD_ELEMENT";
	public const string k_winTipKey = "LABEL_WIN_TIP3";
	public const string k_loseTipKey = "LABEL_WIN_TIP";
	public const string k_hitAllRacersMissionKey = "MISSION_HIT_RACERS";
	public const string k_stunRacersMissionKey = "MISSION_STUN_RACERS";
	public const string k_freezerOnRacersMissionKey = "MISSION_FREEZER_ON_RACERS";
	public const string k_bomberOnRacersMissionKey = "MISSION_BOMBER_ON_RACERS";
	public const string k_invincibilityOnRacersMissionKey = "MISSION_POWER_ON_RACERS";
	public const string k_destroyBadWithPowerUpMissionKey = "MISSION_DESTROY_WITH_POWERUP";
	public const string k_destroyBadSameTypeMissionKey = "MISSION_DESTROY_SAME";
	public const string k_hitBallerinasMissionKey = "MISSION_DESTROY_BALLARINAS";
	public const string k_destroyBadWithInvincibilityMissionKey = "MISSION_DESTROY_WITH_POWER";
	public const string k_destroyBallerinaWithCloverMissionKey = "MISSION_DESTROY_BALLARINAS_WITH_MAGNETIZER";
	public const string k_destroyBadWithBomberMissionKey = "MISSION_DESTROY_WITH_BOMBER";
	public const string k_useBoostPadsMissionKey = "MISSION_USE_BOOST_PADS";
	public const string k_useRampsMissionKey = "MISSION_USE_RAMPS";
	public const string k_avoidWallsMissionKey = "MISSION_NO_WALL_HIT";
	public const string k_avoidBadObjectsMissionKey = "MISSION_NO_OBJECTS_HIT";
	public const string k_usePowerUpMissionKey = "MISSION_USE_POWERUPS";
	public const string k_raceTutorialTiltSteering = "LABEL_RACETUTORIAL_TILTSTEERING";
	public const string k_raceTutorialDragSteering = "LABEL_RACETUTORIAL_DRAGSTEERING";
	public const string k_raceTutorialBigObject = "LABEL_RACETUTORIAL_BIGOBJECT";
	public const string k_raceTutorialAvoidObject = "LABEL_RACETUTORIAL_AVOIDOBJECT";
	public const string k_raceTutorialUsePowerUp = "LABEL_RACETUTORIAL_USEPOWERUP";
	public const string k_customisationTutorial = "LABEL_CUSTOMISATIONTUTORIAL";
	public const string k_powerUpTutorialSelection = "LABEL_POWERUPTUTORIAL_SELECTION";
	public const string k_powerUpTutorialUpgrade = "LABEL_POWERUPTUTORIAL_UPGRADE";
	public const string k_invincibilityName = "INVINCIBILITY_NAME";
	public const string k_boostName = "BOOST_NAME";
	public const string k_cloverName = "CLOVER_NAME";
	public const string k_bombName = "BOMB_NAME";
	public const string k_freezeName = "FREEZE_NAME";
	public const string k_invincibilityDesc = "INVINCIBILITY_DESCRIPTION";
	public const string k_boostDesc = "BOOST_DESCRIPTION";
	public const string k_cloverDesc = "CLOVER_DESCRIPTION";
	public const string k_bombDesc = "BOMB_DESCRIPTION";
	public const string k_freezeDesc = "FREEZE_DESCRIPTION";
    public const string k_labelTiltOn = "LABEL_TILT_ON";
    public const string k_labelTiltOff = "LABEL_TILT_OFF";
    
}
