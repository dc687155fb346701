namespace LordeRix
{
    /// <summary>
    /// Base class for items handed out by a pool.
    /// </summary>
    public abstract class PooledItem
    {
        public IPool OwnerPool
        {
            get { return m_ownerPool; }
        }

        public abstract void OnPooledItemReset();

        /// <summary>
        /// Assigns a pool to this pooled item.
        /// </summary>
        /// <param name="in_ownerPool">The pool</param>
        public void SetupPooledItem(IPool in_ownerPool)
        {
            // A finalizer return suppresses finalization. Re-registering lets the finalizer run
            // again if this item is dropped again after being handed out.
            m_ownerPool = in_ownerPool;
            // Renew the reference to ensure that this item can be resurrect
            System.GC.ReRegisterForFinalize(this);
        }

        /// <summary>
        /// Resets this pooled item.
        /// </summary>
        public void PooledItemReset()
        {
            // Clearing the owner makes later returns no-ops until a pool hands the item out again.
            m_ownerPool = null;

            OnPooledItemReset();
        }

        /// <summary>
        /// Returns this pooled item back to its pool.
        /// Handle the need that the pool may be empty.
        /// </summary>
        public void ReturnToPool()
        {
            if (m_ownerPool != null)
            {
                m_ownerPool.ReturnToPool(this);
            }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~PooledItem()
        {
            // A handed-out item that becomes unreachable is put back into its pool instead of
            // being collected.
            if (m_ownerPool != null)
            {
                System.GC.SuppressFinalize(this);
                m_ownerPool.ReturnToPool(this);
            }
        }

        private IPool m_ownerPool;
    }
}
