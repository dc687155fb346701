/*
 * Payload types carried by pooled messages. Each concrete payload keeps its values in a fixed-size
 * array held by an int or float base, is filled through Initialise and read through properties.
 * PayloadReset zeroes the array, and BaseMessage.OnPooledItemReset calls it when a message goes
 * back to its pool, so a reused message does not carry old values.
 */
namespace LordeRix
{
    /// <summary>
    /// The base class for all payload data
    /// </summary>
    public abstract class MessagePayload
    {
        /// <summary>
        /// Each payload must return itself to its empty state here, because pooled messages are
        /// reused rather than rebuilt.
        /// </summary>
        public abstract void PayloadReset();
    }

    /// <summary>
    /// Empty payload - messages don't have any data
    /// </summary>
    public class EmptyPayload : MessagePayload
    {
        public override void PayloadReset()
        {
        }
    }

    /// <summary>
    /// Array payload - messages have float data
    /// </summary>
    public abstract class FloatArrayPayload : MessagePayload
    {
        protected float[] m_values;
        /// <summary>
        /// The size fixes how many values a payload holds for its lifetime; derived classes pass 1
        /// or 2 and read only those indices.
        /// </summary>
        public FloatArrayPayload(int in_size)
        {
            m_values = new float[in_size];
            PayloadReset();
        }

        /// <summary>
        /// Sealed so derived payloads cannot replace the zeroing; it runs in the constructor and
        /// whenever the message is reset.
        /// </summary>
        sealed public override void PayloadReset()
        {
            for (int i = 0; i < m_values.Length; ++i)
            {
                m_values[i] = 0.0f;
            }
        }
    }

    /// <summary>
    /// Array payload - messages have int data
    /// </summary>
    public abstract class IntArrayPayload : MessagePayload
    {
        protected int[] m_values;
        public IntArrayPayload(int in_size)
        {
            m_values = new int[in_size];
            PayloadReset();
        }

        sealed public override void PayloadReset()
        {
            for (int i = 0; i < m_values.Length; ++i)
            {
                m_values[i] = 0;
            }
        }
    }

    public class IntPayload : IntArrayPayload
    {
        public IntPayload() : base(1) { }

        public int Value
        {
            get
            {
                return m_values[0];
            }
        }

        /// <summary>
        /// Overwrites slot 0; there is no separate flag, so a value of 0 looks the same as a reset
        /// payload.
        /// </summary>
        public void Initialise(int in_value)
        {
            m_values[0] = in_value;
        }
    }

    public class Int2Payload : IntArrayPayload
    {
        public Int2Payload() : base(2) { }

        public int FirstValue
        {
            get
            {
                return m_values[0];
            }
        }

        public int SecondValue
        {
            get
            {
                return m_values[1];
            }
        }

        public void Initialise(int in_firstValue, int in_secondValue)
        {
            m_values[0] = in_firstValue;
            m_values[1] = in_secondValue;
        }
    }

    public class FloatPayload : FloatArrayPayload
    {
        public FloatPayload() : base(1) { }

        public float Value
        {
            get
            {
                return m_values[0];
            }
        }

        public void Initialise(float in_value)
        {
            m_values[0] = in_value;
        }
    }

    public class Float2Payload : FloatArrayPayload
    {
        public Float2Payload() : base(2) { }

        public float FirstValue
        {
            get
            {
                return m_values[0];
            }
        }

        public float SecondValue
        {
            get
            {
                return m_values[1];
            }
        }

        public void Initialise(float in_firstValue, float in_secondValue)
        {
            m_values[0] = in_firstValue;
            m_values[1] = in_secondValue;
        }
    }
}
