using System;
using System.Collections.Generic;

namespace LordeRix
{
    /// <summary>
    /// Service that handles message subscription and dispatching
    /// </summary>
    public class MessageService : Service
    {
        #region public methods
        /// <summary>
        /// Constructor
        /// </summary>
        public MessageService()
        {
            // Ids without a pool in ExtendedMessagePools fall back to this shared, expandable pool
            // of empty-payload messages. The pool starts with 20 items.
            m_emptyMessagePool = new Pool<Message<EmptyPayload>>(CreatePoolName(MessageId.MSG_NONE, typeof(EmptyPayload)), k_baseCapacity, true, null);

            ExtendedMessagePools.Initialise();

            // One subscriber list per message id, indexed by the id cast to int. Any MessageId
            // used with this service must therefore cast to 0, 1 or 2.
            m_messageHandlers = new List<MessageHandler>[3];
            for (int i = 0; i < m_messageHandlers.Length; ++i)
            {
                m_messageHandlers[i] = new List<MessageHandler>();
            }
        }

        /// <summary>
        /// Subsribes a message handler to a message
        /// </summary>
        /// <param name="in_messageHandler">The message handler</param>
        /// <param name="in_messageId">The message to subcribe to</param>
        public void SubscribeToMessage(MessageHandler in_messageHandler, MessageId in_messageId)
        {
            if (in_messageHandler != null)
            {
                List<MessageHandler> subscribers = m_messageHandlers[(int)in_messageId];
                // Duplicate subscriptions are ignored, so a handler gets each dispatched message
                // at most once.
                if (!subscribers.Contains(in_messageHandler))
                {
                    subscribers.Add(in_messageHandler);
                }
            }
        }

        /// <summary>
        /// Unsubscribes a message handler to a message
        /// </summary>
        /// <param name="in_messageHandler">The message handler</param>
        /// <param name="in_messageId">The message to unsubcribe from</param>
        public void UnsubscribeFromMessage(MessageHandler in_messageHandler, MessageId in_messageId)
        {
            if (in_messageHandler != null)
            {
                List<MessageHandler> subscribers = m_messageHandlers[(int)in_messageId];
                subscribers.Remove(in_messageHandler);
            }
        }

        /// <summary>
        /// Unsubscribes a message handler from all messages
        /// </summary>
        /// <param name="in_messageHandler">The message handler</param>
        public void UnsubscribeFromAllMessages(MessageHandler in_messageHandler)
        {
            if (in_messageHandler != null)
            {
                for (int i = 0; i < m_messageHandlers.Length; ++i)
                {
                    m_messageHandlers[i].Remove(in_messageHandler);
                }
            }
        }

        /// <summary>
        /// Creates a message of the specified message and any associated payload
        /// </summary>
        /// <param name="in_messageId">The id of the new message</param>
        /// <returns>The created message</returns>
        public Message<T> CreateMessage<T>(MessageId in_messageId) where T : MessagePayload, new()
        {
            // The cast gives null if the id's pool holds a different payload type, and Initialise
            // then throws. T must match that pool, which means EmptyPayload for ids that fall back
            // to the shared pool.
            Message<T> message = GetMessagePool(in_messageId).GetItem() as Message<T>;
            message.Initialise(in_messageId);
            return message;
        }

        /// <summary>
        /// Dispatches a given message to all subscribed service handlers
        /// NOTE! - The actual processing of the message should handled outside
        /// of this function to avoid various looping problems.
        /// Messages are enqueued and each service handler's Update() should
        /// process all messages in a more controllable fashion
        /// </summary>
        /// <param name="in_message">The message to dispatch</param>
        public void DispatchMessage(BaseMessage in_message)
        {
            // Only enqueues, so a handler that sends messages while processing cannot re-enter
            // dispatch. Every subscriber receives the same message instance, not a copy.
            List<MessageHandler> subscribers = m_messageHandlers[(int)in_message.Id];

            for (int i = 0; i < subscribers.Count; ++i)
            {
                subscribers[i].EnqueueMessage(in_message);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Ids without a registered pool get the shared empty-payload pool.
        /// </summary>
        private IPool GetMessagePool(MessageId in_messageId)
        {
            IPool returnPool = DictionaryUtils.TryGetValue(ExtendedMessagePools.s_messagePools, in_messageId);
            if (returnPool == null)
            {
                returnPool = m_emptyMessagePool;
            }

            return returnPool;
        }

        /// <summary>
        /// Drops every subscription and resets every pool. Messages still queued in handlers are
        /// reset as well and counted as free again.
        /// </summary>
        public void MessageServiceReset()
        {
            // Reset and clear all handlers
            for (int i = 0; i < m_messageHandlers.Length; ++i)
            {
                m_messageHandlers[i].Clear();
            }

            // Reset all message pools
            m_emptyMessagePool.PoolReset();

            foreach(KeyValuePair<MessageId, IPool> kvp in ExtendedMessagePools.s_messagePools)
            {
                kvp.Value.PoolReset();
            }
        }

        /// <summary>
        /// Helper function to build a pool name using the message Id and payload type.
        /// </summary>
        /// <param name="in_messageId"></param>
        /// <param name="in_payloadType"></param>
        /// <returns></returns>
        public static string CreatePoolName(MessageId in_messageId, System.Type in_payloadType)
        {
            // e.g. MSG_NONE with EmptyPayload gives "MSG_NONE (LordeRix.EmptyPayload)".
            return string.Format("{0} ({1})", in_messageId, in_payloadType);
        }
        #endregion

        #region private members
        private List<MessageHandler>[] m_messageHandlers;
        private IPool m_emptyMessagePool;

        public const int k_baseCapacity = 20;
        #endregion
    }
}
