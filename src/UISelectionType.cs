/// <summary>
/// UI Selection Type Enum.
/// </summary>
public enum UISelectionType
{
	/// <summary>
	/// Unity stores enum fields by their number, so changing these values changes what saved or
	/// editor-set selections mean.
	/// </summary>
	AUTO = 0,
	MANUAL = 1,
}
