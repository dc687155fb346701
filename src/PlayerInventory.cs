using LordeRix;
using UnityEngine;

/// <summary>
/// How many of each InventoryItemType (coins) the player holds. Amounts are kept in PlayerPrefs,
/// so they survive a restart.
/// </summary>
public class PlayerInventory : Service
{
    private const string k_prefsKeyPrefix = "inventory_";

    public void AddItem(InventoryItemType in_type, int in_amount)
    {
        SetAmount(in_type, GetAmount(in_type) + in_amount);
    }

    /// <summary>
    /// The amount never goes below zero.
    /// </summary>
    public void RemoveItem(InventoryItemType in_type, int in_amount)
    {
        SetAmount(in_type, Mathf.Max(GetAmount(in_type) - in_amount, 0));
    }

    public int GetAmount(InventoryItemType in_type)
    {
        return PlayerPrefs.GetInt(k_prefsKeyPrefix + in_type.ToString(), 0);
    }

    private void SetAmount(InventoryItemType in_type, int in_amount)
    {
        PlayerPrefs.SetInt(k_prefsKeyPrefix + in_type.ToString(), in_amount);
        PlayerPrefs.Save();
    }
}
