/*
 * Defines fixed input-subscriber descriptors, each pairing an id string with a priority number
 * that cannot change after construction.
 */
using UnityEngine;

public static class InputSubscribers
{
    public class Desc
    {
        private int m_priority;
        private string m_id;
        public Desc(string in_id, int in_priority)
        {
            m_priority = in_priority;
            m_id = in_id;
        }
        public string GetId()
        {
            return m_id;
        }
        public int GetPriority()
        {
            return m_priority;
        }
    }

    /// <summary>
    /// Five control descriptors share priority 1; the customise descriptor below is the only one at
    /// 0, and its id lacks the Control suffix.
    /// </summary>
    public static readonly Desc k_makeUpControl  = new Desc("MakeUpControl",  1);
    public static readonly Desc k_nailsControl   = new Desc("NailsControl",   1);
    public static readonly Desc k_handControl    = new Desc("HandControl",    1);
    public static readonly Desc k_hairControl    = new Desc("HairControl",    1);
    public static readonly Desc k_gameControl    = new Desc("GameControl",    1);
    public static readonly Desc k_customiseControl = new Desc("Customise",      0);

}
