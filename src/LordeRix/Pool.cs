using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace LordeRix
{
    /// <summary>
    /// Implementation of the IPool interface.
    /// </summary>
    public class Pool<T> : IPool where T : PooledItem, new()
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="in_baseCapacity"></param>
        /// <param name="in_debugPrint"></param>
        public Pool(string in_poolName, int in_baseCapacity, bool in_canExpand, Action<T, int> in_creationDelegate, bool in_debugPrint = false)
        {
            m_poolName = in_poolName;
            m_debugPrint = in_debugPrint;
            m_canExpand = in_canExpand;
            m_creationDelegate = in_creationDelegate;
            CreatePool(in_poolName, in_baseCapacity);
        }

        /// <summary>
        /// Gets the pool name.
        /// </summary>
        public string Name
        {
            get { return m_poolName; }
        }

        private void CreatePool(string in_poolName, int in_baseCapacity)
        {
            if (m_debugPrint)
            {
                Logging.LogDebug("Pool: " + in_poolName + " populating for " + in_baseCapacity + " instances.");
            }

            // At least 1, so FillPool always creates an item and growth by 1.25 never stays at 0:
            // capacity 1 grows to 2.
            in_baseCapacity = Mathf.Max(1, in_baseCapacity);
            m_itemInstances = new List<WeakReference>(in_baseCapacity);
            m_freeItems = new Stack<T>(in_baseCapacity);
            m_recyclableItems = new Queue<T>(in_baseCapacity);

            FillPool();
        }

        /// <summary>
        /// Fetches an item from the pool to be used by the caller
        /// A recyclable item may be returned if the pool is full.
        /// Returns null if no item is available in the pool.
        /// </summary>
        /// <returns>The pooled item. Can be null!</returns>
        public PooledItem GetItem()
        {
            // When no item is free, the oldest item from GetRecyclableItem is reset and reused
            // first, even if its user still holds it. Otherwise the pool grows if allowed, or
            // returns null.
            if (m_freeItems.Count == 0)
            {
                if (m_recyclableItems.Count > 0)
                {
                    // Try recycling first
                    T itemToReturn = m_recyclableItems.Dequeue();
                    ReturnToPool(itemToReturn);
                }
                else if (m_canExpand)
                {
                    // FillPool creates instances up to the new capacity. 20 becomes 25 (5 new),
                    // then ceil(31.25) = 32.
                    m_itemInstances.Capacity = Mathf.CeilToInt(m_itemInstances.Capacity * k_expandRatio);
                    FillPool();
                }
            }

            T returnItem = null;
            if (m_freeItems.Count > 0)
            {
                returnItem = m_freeItems.Pop();
                // Marks the item as owned by this pool. ReturnToPool ignores items that carry no
                // owner.
                returnItem.SetupPooledItem(this);
            }
            else if (m_debugPrint)
            {
                Logging.LogDebug("Pool " + m_poolName + " no more items available.");
            }

            return returnItem;
        }

        /// <summary>
        /// Gets a pooled item that can be recycled when the list is full.
        /// </summary>
        /// <returns>A recyclable item</returns>
        public PooledItem GetRecyclableItem()
        {
            // Items taken this way may be reclaimed by GetItem, oldest first, once no free items
            // remain.
            PooledItem newItem = GetItem();
            if (newItem != null)
            {
                m_recyclableItems.Enqueue(newItem as T);
            }

            return newItem;
        }

        /// <summary>
        /// Returns a pooled item.
        /// Resets the pooled item and push back on free items.
        /// Passes the item on to its owner pool if it belongs to a different pool.
        /// </summary>
        /// <param name="in_itemToReturn">Item to return.</param>
        public void ReturnToPool(PooledItem in_itemToReturn)
        {
            if (m_debugPrint)
            {
                Logging.LogDebug("Item returned to pool: " + in_itemToReturn.GetType().Name);
            }

            // Items without an owner are ignored, either because they were never handed out or
            // were already reset. A second return therefore does not push the same item twice.
            T itemToReturn = in_itemToReturn as T;
            if (in_itemToReturn.OwnerPool != null && itemToReturn != null)
            {
                // Make sure it's the same pool
                if (in_itemToReturn.OwnerPool == this)
                {
                    //Reset the pooled item and push back on free items.
                    in_itemToReturn.PooledItemReset();
                    m_freeItems.Push(itemToReturn);
                    if (m_recyclableItems.Contains(itemToReturn))
                    {
                        m_recyclableItems = new Queue<T>(m_recyclableItems.Where(item => item != itemToReturn));
                    }
                }
                else
                {
                    // Items handed out by another pool are forwarded to that pool.
                    in_itemToReturn.OwnerPool.ReturnToPool(in_itemToReturn);
                }
            }
        }

        /// <summary>
        /// Reset the pool.
        /// </summary>
        public virtual void PoolReset()
        {
            if (m_debugPrint)
            {
                Logging.LogDebug("Pool: " + m_poolName + " resetting.");
            }

            // Every created instance becomes free again, including instances still in use by
            // callers.
            m_freeItems.Clear();
            m_recyclableItems.Clear();

            for (int i = 0; i < m_itemInstances.Count; ++i)
            {
                T instance = m_itemInstances[i].Target as T;
                if (instance == null)
                {
                    continue;
                }
                instance.PooledItemReset();
                m_freeItems.Push(instance);
            }
        }

        /// <summary>
        /// Adds new instances to fill the pool
        /// </summary>
        protected void FillPool()
        {
            // Creates instances from the current count up to the capacity. The delegate gets each
            // new instance with its index before the instance is reset.
            for (int i = m_itemInstances.Count; i < m_itemInstances.Capacity; ++i)
            {
                T instance = new T();
                if (m_creationDelegate != null)
                {
                    m_creationDelegate(instance, i);
                }

                instance.PooledItemReset();
                m_itemInstances.Add(new WeakReference(instance, true));
                m_freeItems.Push(instance);
            }
        }

        /// <summary>
        /// Creates an initial readable string of the content.
        /// </summary>
        /// <returns></returns>
        public string ContentToString()
        {
            return "Pool " + this.m_poolName + ": Capacity = " + this.m_itemInstances.Count + " - Free items count = " + this.m_freeItems.Count;
        }

        private bool m_canExpand = false;
        private static readonly float k_expandRatio = 1.25f;
        private Action<T, int> m_creationDelegate;

        protected List<WeakReference> m_itemInstances;
        protected Stack<T> m_freeItems;
        protected Queue<T> m_recyclableItems;

        protected string m_poolName = string.Empty;
        protected bool m_debugPrint;
    }
}
