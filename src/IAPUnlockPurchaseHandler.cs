using UnityEngine;
using UnityEngine.Purchasing;
using System;
using LordeRix;

/// <summary>
/// Registers every pack's locks at startup, then reapplies purchases already recorded in
/// PlayerPrefs, so owned packs unlock again after a restart.
/// </summary>
public class IAPUnlockPurchaseHandler : IIAPPurchaseHandler
{
    public IAPUnlockPurchaseHandler()
    {
        LockBank lockBank = LockBank.GetInstance();

        foreach(var pair in IAPUtils.k_packToLocks)
        {
            bool setSpecial = IAPUtils.k_packsRV.Contains(pair.Key);
            string[] locks = pair.Value;
            for (int i = 0; i < locks.Length; ++i)
            {
                // A lock whose pack is in k_packsRV gets RewardVideo set and keeps its IAP field;
                // any other lock gets IAP set to the pack id. Existing image, cost and locked
                // state are left untouched, so a saved unlock survives.
                lockBank.AddOrUpdateLock(locks[i], false, null, false, null, false, 
                    0, !setSpecial, pair.Key, setSpecial, setSpecial, false, true, true, 201811081);
            }
        }

        foreach (var pair in IAPUtils.k_packToLocks)
        {
            // GetInt returns 0 for a missing key, so only a stored value of 1 counts as bought.
            int purchaseStatus = PlayerPrefs.GetInt(pair.Key);
            if(purchaseStatus == 1)
            {
                HandlePurchaseNoSave(pair.Key);
            }
        }

        EventRewardMetadata.GetInstance();

        // Remove all locks not in this version, but don't remove any negative version locks, as these lead to non-valid IAPIDs
        lockBank.RemoveLocksBelowVersion(201811081, false);
    }

    public void HandlePurchase(string productId, IAPService.Transaction transaction)
    {
        // The store id is mapped to the internal pack id, which is also the PlayerPrefs key read
        // back in the constructor.
        string internalId = IAPUtils.ConvertToInternalProductId(productId);
        HandlePurchaseNoSave(internalId);

        // Unlock is called with saving off for each lock, so the lock file is written once here
        // after the whole pack is applied.
        LockBank.GetInstance().SavePersistentLocks();

        PlayerPrefs.SetInt(internalId, 1);
        PlayerPrefs.Save();

        PSDKService psdkService = GlobalDirector.Service<PSDKService>();
        if (psdkService != null)
        {
            if (psdkService.AreBannerAdsRemoved())
            {
                psdkService.HideBannerAds();
            }
        }
    }

    /// <summary>
    /// Unlocks a pack's locks in memory only; callers decide when to persist.
    /// </summary>
    private void HandlePurchaseNoSave(string productId)
    {
        string[] locks;
        if(IAPUtils.k_packToLocks.TryGetValue(productId, out locks))
        {
            LockBank lockBank = LockBank.GetInstance();
            for (int i = 0; i < locks.Length; ++i)
            {
                lockBank.Unlock(locks[i], false);
                // Recursing on a lock name only does something if that name is also a pack key;
                // otherwise TryGetValue fails and the call returns at once.
                HandlePurchaseNoSave(locks[i]); // This is for recursion, but NOT recursion into pack locks. At present, pack locks do not give out other pack locks. This could change however.
            }
        }
    }
}
