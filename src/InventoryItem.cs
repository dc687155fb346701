/// <summary>
/// An amount of one inventory item type, such as the coins a purchase pack grants.
/// </summary>
public class InventoryItem
{
    public readonly InventoryItemType Type;
    public readonly int Quantity;

    public InventoryItem(InventoryItemType in_type, int in_quantity)
    {
        Type = in_type;
        Quantity = in_quantity;
    }
}
