using System.Collections.Generic;

namespace LordeRix
{
    /// <summary>
    /// Class that can subscribe to and receive messages
    /// </summary>
    public class MessageHandler
    {
        #region constructors
        /// <summary>
        /// Queues messages from the global MessageService so the owner can drain them in its own
        /// update. Subscriptions are registered with that service, not held here.
        /// </summary>
        public MessageHandler(string in_name, bool in_debugPrint)
        {
            m_name = in_name;
            m_debugPrint = in_debugPrint;            
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the debug name of this message handler
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Subscribes to a given message
        /// </summary>
        /// <param name="in_messageId">Messages identifier</param>
        public void SubscribeToMessage(MessageId in_messageId)
        {
            GlobalDirector.Service<MessageService>().SubscribeToMessage(this, in_messageId);
        }

        /// <summary>
        /// Unsubscribes to a given message
        /// </summary>
        /// <param name="in_messageId">Messages identifier</param>
        public void UnsubscribeFromMessage(MessageId in_messageId)
        {
            GlobalDirector.Service<MessageService>().UnsubscribeFromMessage(this, in_messageId);

            // Besides unsubscribing, this drops messages with that id that are already queued. The
            // remaining messages keep their original order.
            Queue<BaseMessage> newMessagesQueue = new Queue<BaseMessage>();
            while (m_messagesQueue.Count > 0)
            {
                BaseMessage message = m_messagesQueue.Dequeue();
                if (message.Id != in_messageId)
                {
                    newMessagesQueue.Enqueue(message);
                }
            }

            m_messagesQueue = newMessagesQueue;
        }

        /// <summary>
        /// Unsubscribes from all messages
        /// </summary>
        public void UnsubscribeFromAllMessages()
        {
            GlobalDirector.Service<MessageService>().UnsubscribeFromAllMessages(this);

            // Pending messages are dropped as well, so nothing subscribed earlier is delivered
            // after this call.
            m_messagesQueue.Clear();
        }

        /// <summary>
        /// Adds the messsage to the queue to be processed.
        /// </summary>
        /// <param name="in_message">The message to queue.</param>
        public void EnqueueMessage(BaseMessage in_message)
        {
            // A null message is ignored, and an inactive handler drops everything it is sent. The
            // same message instance may sit in several handlers' queues at once.
            if (in_message != null && m_isActive)
            {
                m_messagesQueue.Enqueue(in_message);
            }
        }

        /// <summary>
        /// Fetches the next message in queue
        /// </summary>
        /// <returns>The next message in queue</returns>
        public BaseMessage DequeueMessage()
        {
            // Returns null when the queue is empty, so callers can loop until they get null.
            BaseMessage message = null;
            if (m_messagesQueue.Count > 0)
            {
                message = m_messagesQueue.Dequeue();
            }
            return message;
        }

        /// <summary>
        /// Whether messages are present in queue
        /// </summary>
        /// <returns>If there are messages or not</returns>
        public bool HasMessages()
        {
            return m_messagesQueue.Count > 0;
        }

        /// <summary>
        /// The current message count
        /// </summary>
        public int GetMessagesCount()
        {
            return m_messagesQueue.Count;
        }

        /// <summary>
        /// Clears all messages
        /// </summary>
        public void ClearMessages()
        {
            m_messagesQueue.Clear();
        }

        /// <summary>
        /// Sets the active status of the message handler
        /// </summary>
        /// <param name="in_active">The value to set - active = true or false</param>
        public void SetActive(bool in_active)
        {
            // Pending messages are discarded on every call, including one that sets an already
            // active handler to active again.
            ClearMessages();
            m_isActive = in_active;
        }
        #endregion

        #region private fields
        private string m_name = string.Empty;
        private bool m_debugPrint;
        private bool m_isActive = true;
        private Queue<BaseMessage> m_messagesQueue = new Queue<BaseMessage>();
        #endregion
    }
}
