/*
 * Fixed-size int and float payloads built on array payload bases. Each passes its element count,
 * one or two, to the base constructor and maps Initialise arguments and named getters onto slots 0
 * and 1 of the inherited m_values.
 */
using LordeRix;

public class IntPayload : IntArrayPayload
{
    public IntPayload() : base(1) { }

    public int Value
    {
        get { return m_values[0]; }
    }

    /// <summary>
    /// Overwrites slot 0 in place, so a reused payload reports only the latest value.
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
        get { return m_values[0]; }
    }

    public int SecondValue
    {
        get { return m_values[1]; }
    }

    /// <summary>
    /// The first argument goes to slot 0 (FirstValue), the second to slot 1 (SecondValue).
    /// </summary>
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
        get { return m_values[0]; }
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
        get { return m_values[0]; }
    }

    public float SecondValue
    {
        get { return m_values[1]; }
    }

    public void Initialise (float in_firstValue, float in_secondValue)
    {
        m_values[0] = in_firstValue;
        m_values[1] = in_secondValue;
    }
}
