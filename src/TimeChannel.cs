/// <summary>
/// Enum defining the available clock channels.
/// </summary>
public enum TimeChannel 
{
	/// <summary>
	/// App channel. App does not start to tick until entire framework is initialized.
	/// </summary>
	APP			= 0,

	/// <summary>
	/// Game unscaled channel. Runs even when the app is paused.
	/// </summary>
	GAME_UNSCALED	= 1,

	/// <summary>
	/// Game channel.  Runs only when the app is active.
	/// </summary>
	GAME		= 2,
	
	/// <summary>
	/// TOTAL is the number of channels, not a channel. It must stay last and equal to the highest
	/// channel plus one.
	/// </summary>
	TOTAL		= 3,
}
