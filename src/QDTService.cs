using System;
using System.Collections.Generic;
using LordeRix;

///////////////////////////////////////////////
// QuasiDeferredTransaction service (QDTService)
// This service operates solely to manage "Quasi-Deferred Transactions" (QDTs), which are transactions which
// look like they will complete immediately, but where in fact the completion of the transaction completes over several
// frames. This can be the case for changes to values when you want them to update from the previous value to value+n in 
// some proprtion to the amount of time passed, so that the change is rendered smoothly rather than instantly.
//
// This allows you to work as if things have completed their transaction immediately, so you can show what shoudl happen
// without worrying about waiting for it to finish. At the same time, since the transaction will count ther eventually,
// you can still have it update smoothly over time without interrupting the flow between transactions should the player
// spend the currency more than once during that period
//
//
// Example: The ShowPOP is the score for how well a player has been doing. You see a POP for needing to cross 2 bridges
// to get to the next area. You cross the first one, adding 10 to your POP temporarily. With further updates you will
// get the actual total eventually, but if you cross the next bridge, you can see again the preview of how many larger
// the level is going to be. In this way, you can show what the ending number for the level is going to be afterwards
// even though it has not yet ticked up to this vlaue, and the player will see updates from the actual current value each
// frame before tallying completely upon level end.
public abstract class QDTService : LordeRix.Service
{
    // QuasiDeferredTransaction interface
    // This is the interface for deferred transactions. In order to provide an easier to understand implementation, 
    // it provides only a single performing a single transaction currently, without the user currently needing to provide
    // a multi-value transaction schema.
    // Since in most cases we will be using one QDTService anyway accross several parameters, as only one system should update
    // the POP score, one system the level tally, etc, it makes sense to put a single int or float as the value.
    public interface IQuasiDeferredTransaction
    {
        // Name of the QDT, presentationally, may be a lock name, a tally stat name, or whatever
        string GetName();
        // The integer value which this QDT updates by to tell the QDTService the total value adjustment
        int GetDeferredQuantity();
        // The float value which this QDT updates by to tell the QDTService the total value adjustment
        float GetDeferredQuantityFloat();
        // The function called by the parent service if the QDT is still active and hasn't finished yet, it is up to the
        // QDT to make the update (which is usually to decremenet its own DeferredAmount value) much as a normal update call would.

        void QDTUpdate();
        // By QDTService to query if the QDT is complete or not
        bool IsComplete();

        // Called by QDTService just beofre QDT is removed on a completed transaction. This should be used to clean up any
        // effects, chanllengs, or visuals related to performance of the transaction whta did update etc
        void OnRemoved();
    }

    // Holder for QuasiDeferredTransactions
    private List<IQuasiDeferredTransaction> m_transactions = new List<IQuasiDeferredTransaction>();

    // Persistent offset for the list of QDTs currently not completed
    // This is for adding any enqueud transactions whcih are still completing this frame, such as temporary additions to POP or a bank's wallet.
    private int m_offset = 0;

    // Persistent offset for the list of QDTs currently not completed
    // This is for adding any enqueud transactions whcih are still completing this frame, such as temporary additions to POP or a bank's wallet.
    private float m_offsetFloat = 0f;

    // If you need to get the actual amount without taking into account any QDTs
    public abstract int GetActualAmount();

    // If you need to get the actual amount without taking into account any QDTs
    public abstract float GetActualAmountFloat();

    protected QDTService()
    {
    }

    override public void OnCompleteInitialisation()
    {

    }

    public override bool IsServiceReady()
    {
        return true;
    }

    /// <summary>
    /// The previous offsets are captured but not otherwise used; the method only refreshes them.
    /// </summary>
    override public void ServiceUpdate()
    {
        int prevOffset = m_offset;
        float prevOffsetFloat = m_offsetFloat;

        RecalculateOffset();

        // Here we could update the displayed value if needed for perpetual roll offs
        // Conversion to text, etc you could do rendering here, but is better to have a seperate rendering class to work off in Update
    }

    // Function to calculate the value offset for influencing the presentational amount
    // returned by a service based on the QDTs it runs.
    private void RecalculateOffset()
    {
        // Walking backwards lets finished transactions be removed by index without skipping the
        // next one.
        m_offset = 0;
        m_offsetFloat = 0;
        for (int i = m_transactions.Count - 1; i >= 0; --i )
        {
            IQuasiDeferredTransaction qdt = m_transactions[i];
            // Each pending transaction advances once per ServiceUpdate, so a transaction of
            // quantity 3 clears after three updates.
            qdt.QDTUpdate(); // We update first before calculting especially for first call on enqueue, so we can get first value right away.

            if (qdt.IsComplete() == true)
            {
                // Removed from the list before OnRemoved runs, so OnRemoved can call
                // NotifyTransactionComplete without effect.
                m_transactions.RemoveAt(i);
                qdt.OnRemoved();
            }
            else
            {
                // Pending amounts are subtracted: the actual amount is assumed to already include
                // the full change, so the shown value trails it. With actual 110 and 4 still
                // pending, 106 is shown.
                m_offset -= m_transactions[i].GetDeferredQuantity();
                m_offsetFloat -= m_transactions[i].GetDeferredQuantityFloat();
            }
        }
    }

    // Add in a new QDT, to be called when an update is required on a value which can then be immediately displayed elsewhere.
    public bool AddTransaction(IQuasiDeferredTransaction in_transaction)
    {
        // The same object cannot be queued twice; a duplicate returns false.
        if (m_transactions.Contains(in_transaction) == true) return false;

        m_transactions.Add(in_transaction);
        return true;
    }

    // Called by a QDT when it knows it has completed, so that we clear it immediately
    // Note this is not called by ADTService, the QDT calls the QDTService, so make sure you call RecalculateOffset in the BANKService or whatever to update it properly if removed.
    public bool NotifyTransactionComplete( IQuasiDeferredTransaction in_transaction)
    {
        if(m_transactions.Contains(in_transaction) == true)
        {
            // Removal here leaves the offsets as they were until the next RecalculateOffset.
            m_transactions.Remove(in_transaction);
            return true;
        }
        return false;
    }

    // The amount we have with the transtion being performed applied, as a preview as it were
    public virtual int GetDisplayableAmount()
    {
        // Offsets only change in ServiceUpdate, so a newly added transaction affects this value
        // only after the next update.
        return GetActualAmount() + m_offset;
    }

    // The amount we have with the transtion being performed applied, as a preview as it were
    public virtual float GetDisplayableAmountFloat()
    {
        return GetActualAmountFloat() + m_offsetFloat;
    }

    /// <summary>
    /// The float constructor does not set the int quantity, so that instance reports complete on
    /// its first update.
    /// </summary>
    private class TestQDT : IQuasiDeferredTransaction
    {
        private int quantity;
        private float quantityFloat;

        public TestQDT( int in_quantity) //Integer
        {
            quantity = in_quantity;
        }
        public TestQDT(float in_quantity) //Float
        {
            quantityFloat = in_quantity;
        }

        public string GetName()
        {
            return "TestQDT";
        }

        public int GetDeferredQuantity()
        {
            return quantity;
        }

        public float GetDeferredQuantityFloat()
        {
            return 0;
        }

        public void QDTUpdate()
        {
            if (quantity > 0 )
            {
                quantity--;
            }
        }

        public bool IsComplete()
        {
            return quantity == 0;
        }

        public void OnRemoved()
        {

        }
    }
}
