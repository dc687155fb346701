/*
 * Wraps the PSDK billing layer as a service. Construction subscribes to PSDK events, billing is
 * initialised once the SDK reports ready, and the init callback builds the product list and sets
 * the state to READY_TO_PURCHASE or INITIALISE_FAILED. Purchase and RestoreiOSPurchases each
 * create a fresh Transaction, store it as the current one, start the billing call and return it,
 * so callers poll its CurrentState. The purchase callback updates that shared transaction and
 * passes each success to every handler. The restore callback sets the state back to ready.
 */
using System;
using LordeRix;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Application = UnityEngine.Application;

public class IAPService : Service
{
  public enum State
  {
    NONE,
    INITIALISING,
    INITIALISE_FAILED,
    INITIALISE_FAILED_DISABLED,
    READY_TO_PURCHASE,
    PURCHASING,
    RESTORING
  }

  public class Transaction
  {
    public enum State
    {
      PENDING,
      COMPLETED,
      FAILED,
      CANCELLED
    }

    public IAPProduct PurchaseProduct;
    public State CurrentState;
    public TabTale.BillerErrors FailReason;
  }

  public class IAPProduct
  {

    public string StoreProductId;
    public string ProductId;
    public string LocalisedPriceString;
    public decimal LocalisedPrice;
    public string IsoCurrencySymbol;

    public IAPProduct(string storeId, string id, string localisedPriceString, decimal localisedPrice, string isoSymbol)
    {
      StoreProductId = storeId;
      ProductId = id;
      LocalisedPriceString = localisedPriceString;
      LocalisedPrice = localisedPrice;
      IsoCurrencySymbol = isoSymbol;
    }
  }

  private IAPProduct[] m_availableItems = new IAPProduct[0];
  private Transaction m_currentTransaction;
  /// <summary>
  /// Starts at INITIALISING rather than NONE, so GetState reports initialising from construction
  /// until the billing init callback arrives.
  /// </summary>
  private State m_state = State.INITIALISING;
  /// <summary>
  /// Every handler receives each successful purchase, in array order.
  /// </summary>
  private IIAPPurchaseHandler[] m_purchaseHandlers;

  public IAPService(params IIAPPurchaseHandler[] handlers)
  {
    // Handlers are stored before subscribing, so they are in place before any purchase callback
    // can reach OnPurchaseProcess.
    m_purchaseHandlers = handlers;
    Initialise();
  }

  private void Initialise()
  {
    // InitBilling waits until the SDK signals ready, and its result arrives later through
    // onBillingInit.
    PsdkEventSystem.Instance.onPsdkReady += () =>
    {
      PSDKMgr.Instance.GetBilling().InitBilling();
    };

    PsdkEventSystem.Instance.onBillingInit += OnInitialized;

    PsdkEventSystem.Instance.onBillingPurchased += OnPurchaseProcess;
    PsdkEventSystem.Instance.onBillingPurchaseRestored += OnRestoreComplete;
  }

  private void OnInitialized(BillerErrors error)
  {
    switch(error)
    {
      case BillerErrors.NO_ERROR:
        var billing = PSDKMgr.Instance.GetBilling();
        string[] internalProductIds = IAPUtils.GetInternalProductIds();
        // Internal ids become live store ids, and each store id is converted back to fill
        // ProductId.
        string[] storeProductIds = Array.ConvertAll(internalProductIds, IAPUtils.ConvertToLiveProductId);

        m_availableItems = Array.ConvertAll( storeProductIds, p => new IAPProduct( p, IAPUtils.ConvertToInternalProductId( p ), billing.GetLocalizedPriceString( p ), billing.GetPriceInLocalCurrency( p ), billing.GetISOCurrencySymbol( p ) ) );
        // Outside the editor, products priced at zero or less are dropped. For example, prices
        // 0.99 and 0 leave one item. In the editor all products are kept.
        m_availableItems = ArrayUtils.Filter(m_availableItems, i => Application.isEditor || i.LocalisedPrice > 0);
        m_state = State.READY_TO_PURCHASE;
        break;
      case BillerErrors.PURCHASING_UNAVAILABLE:
        var testBilling = PSDKMgr.Instance.GetBilling();
        string[] testInternalProductIds = IAPUtils.GetInternalProductIds();
        string[] testStoreProductIds = Array.ConvertAll(testInternalProductIds, IAPUtils.ConvertToLiveProductId);

        // Builds the same list as the success case but without the price filter, and still reports
        // READY_TO_PURCHASE.
        m_availableItems = Array.ConvertAll(testStoreProductIds, p => new IAPProduct(p, IAPUtils.ConvertToInternalProductId(p), testBilling.GetLocalizedPriceString(p), testBilling.GetPriceInLocalCurrency(p), testBilling.GetISOCurrencySymbol(p)));
        m_state = State.READY_TO_PURCHASE;
        break;
      default:
        // Any other error leaves m_availableItems as it was: the empty initial array, or the list
        // from an earlier init.
        m_state = State.INITIALISE_FAILED;
        break;
    }
  }

  private void OnPurchaseProcess(PurchaseIAPResult result)
  {
    switch(result.result)
    {
      case PurchaseIAPResultCode.Success:
        // The current transaction is null if no purchase or restore was started. Handlers still
        // run then and receive null.
        if(m_currentTransaction != null) { m_currentTransaction.CurrentState = Transaction.State.COMPLETED; }
        for(int i = 0; i < m_purchaseHandlers.Length; ++i)
        {
          // Handlers get the purchased item id from the billing result, not the transaction's
          // product.
          m_purchaseHandlers[i].HandlePurchase(result.purchasedItem.id, m_currentTransaction);
        }
        break;
      case PurchaseIAPResultCode.Failed:
        if(m_currentTransaction != null) 
        { 
          m_currentTransaction.CurrentState = Transaction.State.FAILED; 
          m_currentTransaction.FailReason = result.error;
        }
        break;
      case PurchaseIAPResultCode.Cancelled:
        if(m_currentTransaction != null) 
        { 
          m_currentTransaction.CurrentState = Transaction.State.CANCELLED;
          m_currentTransaction.FailReason = result.error;
        }
        break;
    }

    // While a restore runs, purchase callbacks leave the state at RESTORING, and OnRestoreComplete
    // alone sets it back to READY_TO_PURCHASE.
    if( m_state != State.RESTORING ) { m_state = State.READY_TO_PURCHASE; }
  }

  // no way to know which were purchased - threaded with restore iOS IAP
  private void OnRestoreComplete(bool result)
  {
    // The bool result is not inspected, and the restore transaction's CurrentState is left as it
    // is.
    m_state = State.READY_TO_PURCHASE;
  }

  public override void OnUnregister()
  {
    PsdkEventSystem.Instance.onBillingInit -= OnInitialized;

    PsdkEventSystem.Instance.onBillingPurchased -= OnPurchaseProcess;
    PsdkEventSystem.Instance.onBillingPurchaseRestored -= OnRestoreComplete;
  }

  public State GetState() { return m_state; }

  public Transaction RestoreiOSPurchases()
  {
    // Replaces any previous current transaction, which then receives no further updates.
    m_state = State.RESTORING;
    m_currentTransaction = new Transaction();
    m_currentTransaction.PurchaseProduct = null;
    m_currentTransaction.CurrentState = Transaction.State.PENDING;
    var billing = PSDKMgr.Instance.GetBilling();
    billing.RestorePurchases();
    return m_currentTransaction;
  }

  public IAPProduct[] GetAvailableItems()
  {
    // Returns the field itself, so every caller shares the same array.
    return m_availableItems;
  }

  public Transaction Purchase(IAPProduct product)
  {
    // product must be non-null because its StoreProductId is read below.
    m_state = State.PURCHASING;
    m_currentTransaction = new Transaction();
    m_currentTransaction.PurchaseProduct = product;
    m_currentTransaction.CurrentState = Transaction.State.PENDING;
    var billing = PSDKMgr.Instance.GetBilling();
    billing.PurchaseItem(product.StoreProductId);
    return m_currentTransaction;
  }
}
