// Stand-in for the TabTale publishing SDK (PSDK): in-app billing, with no store behind it.
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Why a billing call failed.
    /// </summary>
    public enum BillerErrors
    {
        NO_ERROR,
        PAYMENT_DECLINED,
        PURCHASING_UNAVAILABLE
    }
}

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// The outcome of a purchase.
    /// </summary>
    public enum PurchaseIAPResultCode
    {
        Success,
        Failed,
        Cancelled
    }

    /// <summary>
    /// A store item named in a purchase answer.
    /// </summary>
    public class InAppPurchasableItem
    {
        public string id;
    }

    /// <summary>
    /// The answer to a purchase, passed to onBillingPurchased.
    /// </summary>
    public class PurchaseIAPResult
    {
        public PurchaseIAPResultCode result;
        public InAppPurchasableItem purchasedItem;
        public TabTale.BillerErrors error;
    }

    /// <summary>
    /// Billing with no store: it starts with PURCHASING_UNAVAILABLE, knows no prices, fails every
    /// purchase with PURCHASING_UNAVAILABLE and restores nothing. Answers are raised at once
    /// through PsdkEventSystem. A test may set prices with TestPrices and let purchases succeed
    /// with TestPurchaseSucceeds.
    /// </summary>
    public class PsdkBilling : IPsdkBilling
    {
        /// <summary>
        /// Not part of the SDK (tests): when true, PurchaseItem answers Success for the item.
        /// </summary>
        public static bool TestPurchaseSucceeds;

        /// <summary>
        /// Not part of the SDK (tests): the store's prices by store item id; an item not listed
        /// has none.
        /// </summary>
        public static readonly Dictionary<string, decimal> TestPrices = new Dictionary<string, decimal>();

        /// <summary>
        /// Not part of the SDK (tests): when true, PurchaseItem keeps its answer until
        /// TestAnswerPurchase, as a store would while the player pays.
        /// </summary>
        public static bool TestHoldAnswer;

        private static PurchaseIAPResult s_heldAnswer;

        private readonly List<string> m_purchaseRequests = new List<string>();

        /// <summary>
        /// Not part of the SDK (tests): every item id passed to PurchaseItem, in order.
        /// </summary>
        public IList<string> PurchaseRequests
        {
            get { return m_purchaseRequests; }
        }

        public void InitBilling()
        {
            PsdkEventSystem.Instance.RaiseBillingInit(TabTale.BillerErrors.PURCHASING_UNAVAILABLE);
        }

        public string GetLocalizedPriceString(string in_itemId)
        {
            return TestPrices.ContainsKey(in_itemId) ? TestPrices[in_itemId].ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
        }

        public decimal GetPriceInLocalCurrency(string in_itemId)
        {
            return TestPrices.ContainsKey(in_itemId) ? TestPrices[in_itemId] : 0m;
        }

        public string GetISOCurrencySymbol(string in_itemId)
        {
            return string.Empty;
        }

        public void PurchaseItem(string in_itemId)
        {
            m_purchaseRequests.Add(in_itemId);

            PurchaseIAPResult answer = new PurchaseIAPResult();
            answer.purchasedItem = new InAppPurchasableItem();
            answer.purchasedItem.id = in_itemId;
            if (TestPurchaseSucceeds)
            {
                answer.result = PurchaseIAPResultCode.Success;
                answer.error = TabTale.BillerErrors.NO_ERROR;
            }
            else
            {
                answer.result = PurchaseIAPResultCode.Failed;
                answer.error = TabTale.BillerErrors.PURCHASING_UNAVAILABLE;
            }
            if (TestHoldAnswer)
            {
                s_heldAnswer = answer;
                return;
            }
            PsdkEventSystem.Instance.RaiseBillingPurchased(answer);
        }

        /// <summary>
        /// Not part of the SDK (tests): raises the answer PurchaseItem kept, if any.
        /// </summary>
        public static void TestAnswerPurchase()
        {
            PurchaseIAPResult answer = s_heldAnswer;
            s_heldAnswer = null;
            if (answer != null)
            {
                PsdkEventSystem.Instance.RaiseBillingPurchased(answer);
            }
        }

        internal static void ResetForTests()
        {
            TestPurchaseSucceeds = false;
            TestPrices.Clear();
            TestHoldAnswer = false;
            s_heldAnswer = null;
        }

        /// <summary>
        /// There is no store to ask, so the restore ends without success and restores nothing.
        /// </summary>
        public void RestorePurchases()
        {
            PsdkEventSystem.Instance.RaiseBillingPurchaseRestored(false);
        }
    }
}
