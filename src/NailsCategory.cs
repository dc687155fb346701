/// <summary>
/// Known Nail Categories.
/// </summary>
public enum NailsCategory
{
	NAIL_TIPS = 0,
	NAIL_SHAPE = 1,
	/// <summary>
	/// COUNT comes out as 2. Keep it last so it stays the number of categories.
	/// </summary>
	COUNT
}
