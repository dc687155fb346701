/**
 * Enumeration of all currencies that can be stored in the inventory service
 */

public enum InventoryItemType
{
    /// <summary>
    /// NONE is -1 so CURRENCY is 0; TOTAL must stay last.
    /// </summary>
    NONE = -1,
    CURRENCY = 0,
    
    TOTAL
}
