/*
 * Handles the player's soft currency, which is stored as the CURRENCY item in the PlayerInventory
 * service. It buys cost-type locks from LockBank, adds currency with a coin animation from a
 * source point, and removes currency when the balance allows. The inventory and animation manager
 * are fetched in OnCompleteInitialisation, so that must run before any other call. Affordability
 * is checked against the base class's displayable amount, while the actual amount reads the
 * inventory directly.
 */
using LordeRix;
using UnityEngine;

public class CurrencyService : QDTService
{
    public enum PurchaseResult
    {
        INVALID,
        FAILED,
        COULD_NOT_AFFORD,
        ALREADY_UNLOCKED,
        SUCCESS,
    }

    private const InventoryItemType k_currencyInventoryItem = InventoryItemType.CURRENCY;
    private PlayerInventory m_inventoryService;
    private CurrencyAnimationManager m_animationManager;

    public override void OnCompleteInitialisation()
    {
        m_inventoryService = GlobalDirector.Service<PlayerInventory>();
        m_animationManager = Object.FindObjectOfType<CurrencyAnimationManager>();
    }

    public PurchaseResult TryPurchaseLock(string in_lockName)
    {
        LockBank lockBank = LockBank.GetInstance();
        LockBank.LockType type = lockBank.GetLockType(in_lockName);
        // Only COST locks can be bought, and every other lock type returns INVALID.
        if (type == LockBank.LockType.COST)
        {
            if (!lockBank.IsLocked(in_lockName))
            {
                return PurchaseResult.ALREADY_UNLOCKED;
            }

            int cost = lockBank.GetCost(in_lockName);

            // Example: a balance of 50 and a cost of 80 returns COULD_NOT_AFFORD without touching
            // the lock.
            if (this.GetDisplayableAmount() >= cost)
            {
                // The lock is opened before the currency is taken, so a failed charge is undone by
                // locking it again below.
                if (lockBank.Unlock(in_lockName, true))
                {
                    if (TryRemoveCurrencyWithCeremony(cost))
                    {
                        return PurchaseResult.SUCCESS;
                    }
                    else
                    {
                        // Relocking rolls back the unlock, leaving both the lock and the balance
                        // as they were before the call.
                        lockBank.Lock(in_lockName, true);
                        return PurchaseResult.FAILED;
                    }
                }
                return PurchaseResult.COULD_NOT_AFFORD;
            }
            else
            {
                return PurchaseResult.COULD_NOT_AFFORD;
            }
        }
        return PurchaseResult.INVALID;
    }

    public void AddCurrencyWithCeremony(int in_amount, Vector3 in_ceremonySource)
    {
        m_inventoryService.AddItem(k_currencyInventoryItem, in_amount);
        // Coins are animated from the ceremony source after the inventory has already been
        // credited.
        m_animationManager.SpawnCoins(in_ceremonySource, in_amount);
    }

    public bool TryRemoveCurrencyWithCeremony(int in_amount)
    {
        // When the displayable amount is too small, the inventory is left unchanged and false is
        // returned.
        if (this.GetDisplayableAmount() >= in_amount)
        {
            m_inventoryService.RemoveItem(k_currencyInventoryItem, in_amount);
            return true;
        }

        return false;
    }

    public override int GetActualAmount()
    {
        return m_inventoryService.GetAmount(k_currencyInventoryItem);
    }

    public override float GetActualAmountFloat()
    {
        // The integer inventory amount is widened to float.
        return m_inventoryService.GetAmount(k_currencyInventoryItem);
    }
}
