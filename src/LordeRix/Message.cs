namespace LordeRix
{
    /// <summary>
    /// Abstract base message
    /// </summary>
    public abstract class BaseMessage : PooledItem
    {
        #region properties
        /// <summary>
        /// Identifier of the message
        /// </summary>
        public MessageId Id
        {
            get
            {
                return m_identifier;
            }
        }
        #endregion

        #region fields
        private MessageId m_identifier = MessageId.MSG_NONE;
        /// <summary>
        /// The payload is created once per message and reused across pool cycles. A reset clears
        /// its data instead of replacing it.
        /// </summary>
        protected MessagePayload m_payload;
        #endregion

        /// <summary>
        /// Initialise the message
        /// </summary>
        /// <param name="in_messageId">Identifier of the message</param>
        public void Initialise(MessageId in_messageId)
        {
            m_identifier = in_messageId;
        }

        /// <summary>
        /// Reset the message
        /// </summary>
        public override void OnPooledItemReset()
        {
            // Runs when the pool resets the message, so a recycled message starts as MSG_NONE with
            // a cleared payload.
            m_identifier = MessageId.MSG_NONE;
            m_payload.PayloadReset();
        }
    }

    /// <summary>
    /// Class representation of a message
    /// </summary>
    public sealed class Message<T> : BaseMessage where T : MessagePayload, new()
    {
        public Message()
        {
            // The payload type is fixed by T here, so the cast in Payload always matches.
            m_payload = new T();
        }

        /// <summary>
        /// Optional payload attached to the message
        /// </summary>
        /// <returns>The payload</returns>
        public T Payload
        {
            get
            {
                return (T)m_payload;
            }
        }
    }
}
