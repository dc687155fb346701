using UnityEngine;


/// <summary>
/// Only CURRENCY is mapped; every other type yields an empty string.
/// </summary>
public static class InventoryItemTypeUtils
{
	public static string GetSpriteKeyForItem(InventoryItemType type)
	{
		switch (type)
		{
			case InventoryItemType.CURRENCY:
				return "Coins";
		}
		return string.Empty;
	}

	public static string GetDisplayName(InventoryItemType type)
	{
		switch (type)
		{
			case InventoryItemType.CURRENCY: 
				return "Silver Coins";
		}
		return string.Empty;
	}
}
