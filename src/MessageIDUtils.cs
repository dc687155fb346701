/*
 * Parses a MessageId name case-insensitively; empty, null or unknown input yields MSG_COUNT
 * instead of throwing.
 */
using System;

public class MessageIdUtils
{
    public static MessageId Parse(string in_string)
    {
        MessageId retVal = MessageId.MSG_COUNT;
        try
        {
            retVal = (MessageId)Enum.Parse(typeof(MessageId), in_string, true);
        }
        catch (ArgumentException)
        {
        }
        return retVal;

    }
}
