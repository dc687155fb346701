namespace LordeRix
{
    /// <summary>
    /// A pool of reusable items. Items taken with GetItem are handed back with ReturnToPool, and
    /// PoolReset makes every item free again.
    /// </summary>
    public interface IPool
    {
        /// <summary>
        /// Fetches a free item. Can be null when the pool has none left.
        /// </summary>
        PooledItem GetItem();

        /// <summary>
        /// Resets the item and makes it free again.
        /// </summary>
        void ReturnToPool(PooledItem in_itemToReturn);

        /// <summary>
        /// Makes every item of the pool free again.
        /// </summary>
        void PoolReset();
    }
}
