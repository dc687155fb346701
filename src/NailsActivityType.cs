/// <summary>
/// Known Nail Activity Types.
/// </summary>
public enum NailsActivityType
{
	COLOUR_THICK = 0,
	COLOUR_THIN = 1,
	/// <summary>
	/// NAIL_TIPS is 2 here but 0 in NailsCategory, so casting between the two enums does not map by
	/// name.
	/// </summary>
	NAIL_TIPS = 2,
	NAIL_SHAPE = 3,
	STICKERS = 4,
	COUNT
}
