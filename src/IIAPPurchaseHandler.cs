/*
 * Receives a product id string together with its IAPService transaction to handle a purchase.
 */
using UnityEngine;

public interface IIAPPurchaseHandler
{
    void HandlePurchase( string productId, IAPService.Transaction transaction );
}
