/*
 * Keeps a static map from message id to pool; callers look a pool up by id, and ResetPools calls
 * PoolReset on each registered pool.
 */
using System.Collections.Generic;
using LordeRix;

public static class ExtendedMessagePools 
{
	public static readonly Dictionary<MessageId, IPool> s_messagePools = new Dictionary<MessageId, IPool>();

	public static void Initialise()
	{
	}

	public static IPool TryGetPool(MessageId in_messageId)
	{
		return s_messagePools.TryGetValue<MessageId, IPool>(in_messageId);
	}

	public static void ResetPools()
	{
		foreach(var item in s_messagePools)
		{
			item.Value.PoolReset ();
		}
	}

}
