/*
 * Service holding a fixed static table with one IAPMetaData entry, available from the start since
 * it always reports ready. GetMetaData scans the table linearly and returns the first match for an
 * IAPId, or null.
 */
using UnityEngine;
using LordeRix;

public class IAPMetaDataService : Service
{
    private static readonly IAPMetaData[] k_iapMetaData = new IAPMetaData[]
    {
        new IAPMetaData(IAPId.PACK_1, "Default IAP", "Grindy", new InventoryItem[]{new InventoryItem(InventoryItemType.CURRENCY, 100)}, 0, long.MaxValue),
    };

    public IAPMetaDataService() : base() { }

    public override bool IsServiceReady()
    {
        return true;
    }

    public IAPMetaData GetMetaData(IAPId id)
    {
        for (int i = 0; i < k_iapMetaData.Length; ++i)
        {
            if(k_iapMetaData[i].Id == id)
            {
                return k_iapMetaData[i];
            }
        }

        return null;
    }

    public IAPMetaData[] GetAllMetaData()
    {
        // Returns the shared table itself, so writing into it changes what GetMetaData finds.
        return k_iapMetaData;
    }
}
