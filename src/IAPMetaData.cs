/*
 * Immutable in-app purchase record: an id, display-name and description keys, reward items, and a
 * start and end time, all set once by the constructor.
 */
using UnityEngine;

public class IAPMetaData
{
    public readonly IAPId Id;
    public readonly string DisplayNameKey;
    public readonly string DescriptionKey;
    public readonly InventoryItem[] Rewards;
    public readonly long StartTime;
    public readonly long EndTime;

    public IAPMetaData(IAPId id, string displayNameKey, string descriptionKey, InventoryItem[] rewards, long startTime, long endTime)
    {
        Id = id;
        DisplayNameKey = displayNameKey;
        DescriptionKey = descriptionKey;
        // Stores the caller's array reference, so later changes to that array show through
        // Rewards.
        Rewards = rewards;
        StartTime = startTime;
        EndTime = endTime;
    }
}
