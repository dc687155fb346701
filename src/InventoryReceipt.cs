/// <summary>
/// Proof of an inventory change, kept by a FlowTransaction (FlowTransaction.SetReceipt). Nothing
/// reads its contents, so it carries none.
/// </summary>
public class InventoryReceipt
{
}
