/// <summary>
/// Known Outfit Categories
/// 
/// This is the order that gets used in the dressup UI and preview, and also the front / back like floating render target sorting
/// Lower numbers are on top of higher numbers
/// </summary>
public enum OutfitCategory
{
	BODY		=	0,
	TOP			=	1,
	DRESS_LONG	=	2,
	TROUSERS	=	3,
	SKIRT		=	4,
	SHORTS		=	5,
	SHOES		=	6,
	BOOTS		=	7,
	SOCKS		=	8,
	NECKLACES	=	9,
	EARRINGS	=	10,
	/// <summary>
	/// COUNT comes out as 11, one past EARRINGS. New categories go before it, or it stops being the
	/// category count.
	/// </summary>
	COUNT
}
