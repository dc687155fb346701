/// <summary>
/// Message Ids.
/// </summary>
public enum MessageId
{
	/// <summary>
	/// No message.
	/// </summary>
	MSG_NONE								= -1,
	/// <summary>
	/// Real ids start at 0, so MSG_COUNT, here 3, can size an id-indexed table. MSG_NONE at -1
	/// stays outside that range.
	/// </summary>
	MSG_SIMULATION_EVENT = 0,
	MSG_MISFIT_ASSIGNED_TO_TEAM			= 1,
	MSG_TEAM_STATUS_CHANGED				= 2,
	
	/// <summary>
	/// Total Message Count.
	/// </summary>
	MSG_COUNT,
}
