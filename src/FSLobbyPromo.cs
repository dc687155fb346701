/*
 * Promo popup for one IAP product. It logs show, click and dismiss analytics with the promo id and
 * starts a purchase on "buy". Each active frame it polls the IAP service to update the loading
 * overlay, price and discount text, and to push result dialogs. After a completed purchase, the
 * success dialog carries a flow transaction; once that is approved, the promo pops itself. Back is
 * blocked while a purchase is in progress.
 */
using UnityEngine;
using LordeRix;
using A2Store;
using Application = UnityEngine.Application;

public class FSLobbyPromo : FSGeneric
{
    private const string k_name = "LobbyPromo";

    private UILobbyPromo m_uiPromo;
    private IAPService m_iapService;
    /// <summary>
    /// The purchase in flight; set by "buy" and cleared once it leaves PENDING.
    /// </summary>
    private IAPService.Transaction m_currentTransaction;
    /// <summary>
    /// Last IAP state seen by UpdateActiveState. The UI work for a state runs only when the state
    /// changes, not every frame.
    /// </summary>
    private IAPService.State m_lastKnownIAPState;

    private string m_promoId;
    private string m_productId;
    /// <summary>
    /// Non-null only between a completed purchase and the approval of its success dialog.
    /// </summary>
    private FlowTransaction m_purchaseOkTransaction;

    public FSLobbyPromo(string promoId, string productId) :
    base(FlowStateType.LOBBY_PROMO, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
        m_promoId = promoId;
        m_productId = productId;
    }

    public override bool AcquireUIFromScene()
    {
        m_uiPromo = GameObject.FindObjectOfType<UILobbyPromo>();
        m_uiPromo.Initialize(this);
        m_ui = m_uiPromo;
        return m_uiPromo != null;
    }

    public override void StartPresentingState()
    {
        base.StartPresentingState();

        GlobalDirector.Service<AnalyticsService>().LogEvent("Promo_shown",
                                                  "Promo", m_promoId);

        m_iapService = LordeRix.GlobalDirector.Service<IAPService>();

        // Loading is hidden at once on presenting; UpdateActiveState shows it again if the store
        // is still initialising.
        m_uiPromo.HideLoading(0);
    }

    public override FlowActionResult HandleGenericMessage(string in_message)
    {
        if (in_message == "buy")
        {
            GlobalDirector.Service<AnalyticsService>().LogEvent("Promo_clicked",
                                                      "Promo", m_promoId);

            // The product is looked up by id among the currently available items; if it is not
            // there, the message is refused.
            IAPService.IAPProduct iapProductMainSale = System.Array.Find(m_iapService.GetAvailableItems(), i => i.ProductId == m_productId);
            if (iapProductMainSale != null)
            {
                // With no network, a failure dialog is shown instead of purchasing, but the
                // message still counts as executed.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    m_currentTransaction = m_iapService.Purchase(iapProductMainSale);
                }
                else
                {
                    GetFlowService().PushState(new FSOkDialog("TITLE_FAILED", "TEXT_STORE_INIT_FAILED", null, null));
                }
                return FlowActionResult.EXECUTED;
            }
            else
            {
                return FlowActionResult.NOT_EXECUTED;
            }
        }
        else if (in_message == "cancel")
        {
            GlobalDirector.Service<AnalyticsService>().LogEvent("Promo_dismissed",
                                                      "Promo", m_promoId);
            m_flowService.PopState();
            return FlowActionResult.EXECUTED;
        }

        return base.HandleGenericMessage(in_message);
    }

    public override void UpdateActiveState()
    {
        base.UpdateActiveState();

        // Once the success dialog's transaction is approved, the promo pops and skips the rest of
        // this frame's checks.
        if (m_purchaseOkTransaction != null && m_purchaseOkTransaction.state == FlowTransaction.State.APPROVED)
        {
            m_purchaseOkTransaction = null;
            m_flowService.PopState();

            return;
        }

        // A transaction that has left PENDING is finished; it is reported once and then cleared so it
        // is not shown again.
        if (m_currentTransaction != null && m_currentTransaction.CurrentState != IAPService.Transaction.State.PENDING)
        {
            m_uiPromo.HideLoading(0f);
            ShowPurchaseFinishedDialogue(m_currentTransaction);
            m_currentTransaction = null;
        }

        if (m_lastKnownIAPState != m_iapService.GetState())
        {
            m_lastKnownIAPState = m_iapService.GetState();
            switch (m_lastKnownIAPState)
            {
                case IAPService.State.INITIALISING:
                    m_uiPromo.ShowLoading("TEXT_FETCHING_STORE_ITEMS", true,0.6f);
                    break;
                case IAPService.State.INITIALISE_FAILED_DISABLED:
                    GetFlowService().PushState(new FSOkDialog("TITLE_FAILED",
                                                              "TEXT_STORE_DISABLED", null, null));
                    break;
                case IAPService.State.INITIALISE_FAILED:
                    GetFlowService().PushState(new FSOkDialog("TITLE_FAILED",
                                                              "TEXT_STORE_INIT_FAILED", null, null));
                    break;
                // The overlay fades and the UI is filled from the product.
                // k_packToSalesTextDescKey is indexed directly, so the product id must be a key
                // there.
                case IAPService.State.READY_TO_PURCHASE:
                    m_uiPromo.HideLoading(0.6f);
                    IAPService.IAPProduct mainSaleProduct = System.Array.Find(m_iapService.GetAvailableItems(), i => i.ProductId == m_productId);
                    if (mainSaleProduct != null)
                    {
                        m_uiPromo.SetPrice(mainSaleProduct.LocalisedPriceString);
                        m_uiPromo.SetDescription(IAPUtils.k_packToSalesTextDescKey[m_productId]);

                        // Both the discount percentage and the old price are derived by IAPUtils
                        // by comparing this product with the other available items.
                        int percentageDiscount = IAPUtils.TryGetPercentageDiscount(mainSaleProduct, m_iapService.GetAvailableItems());
                        m_uiPromo.SetOldPrice(IAPUtils.TryGetOldPrice(mainSaleProduct, m_iapService.GetAvailableItems())); 
                        m_uiPromo.SetDiscountPercentage(percentageDiscount);
                    }
                    break;
                case IAPService.State.RESTORING:
                    m_uiPromo.ShowLoading("TEXT_RESTORING_STORE_ITEMS", false, 0.6f);
                    break;
                // The item name is read from m_currentTransaction, so this case relies on a
                // purchase started from this state being in flight.
                case IAPService.State.PURCHASING:
                    string nameOfItem = LordeRix.GlobalDirector.Service<LocalisationService>().GetLocalisedText(IAPUtils.k_packToTextNameKey[m_currentTransaction.PurchaseProduct.ProductId]);
                    m_uiPromo.ShowLoading("TEXT_PURCHASING_ITEM", false, 0.6f, nameOfItem);
                    break;
            }
        }

    }
    /// <summary>
    /// Picks a dialog from whether the transaction is a purchase (product set) or a restore
    /// (product null) and from its final state; any other state pushes nothing.
    /// </summary>
    private void ShowPurchaseFinishedDialogue(IAPService.Transaction transaction)
    {
        FSOkDialog	okFlowState = null;

        if (transaction.PurchaseProduct != null)
        {
            // purchase as opposed to restored
            if (transaction.CurrentState == IAPService.Transaction.State.COMPLETED)
            {
                GlobalDirector.Service<AudioService>().Play2DSound("UI_PurchaseSuccess");

                // Report purchase to PSDK
                var psdkAnalytics = TabTale.Plugins.PSDK.PSDKMgr.Instance.GetAnalyticsService();
                IAPService.IAPProduct product = transaction.PurchaseProduct;
                // The PSDK gets the price as a string, together with the currency symbol and the
                // store product id.
                psdkAnalytics.ReportPurchase(product.LocalisedPrice.ToString(),
                   product.IsoCurrencySymbol,
                   product.StoreProductId);

                // Report purchase to CP
                GlobalDirector.Service<AnalyticsService>().LogEvent("Purchase_success",
                    "scene_name_or_locked_item_leading_to_store", "MainMenu",
                    "store_and_iap_package", string.Format("{0}_{1}", "PromoPopup", product.StoreProductId
                        ));


                // Add final dialogue
                okFlowState = new FSOkDialog("TITLE_SUCCESS", "TEXT_PURCHASING_ITEM_COMPLETE", null, null);

                // Only the success dialog gets a transaction. It is registered with AddTransaction
                // so UpdateActiveState can see it approved and pop the promo.
                m_purchaseOkTransaction = new FlowTransaction();
                okFlowState.SetInvocationTransaction(m_purchaseOkTransaction);

                AddTransaction(m_purchaseOkTransaction);
            }
            else if (transaction.CurrentState == IAPService.Transaction.State.FAILED)
            {
                // Payment declined and purchasing unavailable get their own texts; every other
                // failure reason uses the generic failure text.
                if (transaction.FailReason == TabTale.BillerErrors.PAYMENT_DECLINED)
                {
                    okFlowState = new FSOkDialog("TITLE_FAILED",
                                                 "TEXT_PURCHASING_ITEM_NO_PAY", null, null);
                }
                else if (transaction.FailReason == TabTale.BillerErrors.PURCHASING_UNAVAILABLE)
                {
                    okFlowState = new FSOkDialog("TITLE_FAILED",
                                                 "TEXT_STORE_DISABLED", null, null);
                }
                else
                {
                    okFlowState = new FSOkDialog("TITLE_FAILED",
                                                 "TEXT_PURCHASING_ITEM_FAILED", null, null);
                }
            }
            else if (transaction.CurrentState == IAPService.Transaction.State.CANCELLED)
            {
                okFlowState = new FSOkDialog("TITLE_FAILED",
                                             "TEXT_PURCHASING_ITEM_CANCELLED", null, null);
            }
        }
        else
        {
            //restore
            if (transaction.CurrentState == IAPService.Transaction.State.COMPLETED)
            {
                okFlowState = new FSOkDialog("TITLE_SUCCESS",
                                             "TEXT_RESTORING_ITEMS_COMPLETE", null, null);
            }
            else if (transaction.CurrentState == IAPService.Transaction.State.FAILED)
            {
                okFlowState = new FSOkDialog("TITLE_FAILED",
                                             "TEXT_RESTORING_ITEMS_FAILED", null, null);
            }
            else if (transaction.CurrentState == IAPService.Transaction.State.CANCELLED)
            {
                // A cancelled restore reuses the purchase-cancelled text.
                okFlowState = new FSOkDialog("TITLE_FAILED",
                                             "TEXT_PURCHASING_ITEM_CANCELLED", null, null);
            }
        }

        if (okFlowState != null)
        {
            GetFlowService().PushState(okFlowState);
        }
    }

    public override FlowActionResult HandleBackCommand()
    {
        // Back is ignored while the IAP service is purchasing, so the promo cannot be closed
        // mid-purchase.
        if (m_iapService.GetState() != IAPService.State.PURCHASING)
        {
            return base.HandleBackCommand();
        }
        else
        {
            return FlowActionResult.NO_ACTION;
        }
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }
}
