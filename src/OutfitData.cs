/*
 * An outfit entry read from JSON; the category text and the comma-separated list of slots to
 * disable are each parsed on first use and cached.
 */
using System.Collections.Generic;
using System;

public class OutfitData
{
    public class Slot
    {
        public string Attachment;
        public string Image;
    }

    // NOTE: Fully serializable json objects
    public string Category { get; private set; }
    public string IconKey { get; private set; }
    public string DisableSlots { get; private set; }
    public string ThemeKey { get; private set; }
    public Dictionary<string, Slot> Slots { get; private set; }

    OutfitCategory m_category = OutfitCategory.COUNT;
    
    string[] m_disableSlots;

    public OutfitCategory GetCategory()
    {
        // The text is upper-cased before matching; unmatched text leaves COUNT, which is rechecked
        // on every call.
        if(m_category == OutfitCategory.COUNT && Enum.IsDefined(typeof(OutfitCategory), Category.ToUpperInvariant()))
        {
            m_category = (OutfitCategory)Enum.Parse(typeof(OutfitCategory), Category.ToUpperInvariant());
        }
        return m_category;
    }

    public string[] GetSlotsToDisable()
    {
        if (m_disableSlots == null)
        {
            // Empty entries are dropped, so "a,,b" gives ["a","b"]; surrounding spaces are kept.
            // The cached array is the one returned to every caller.
            m_disableSlots = DisableSlots.Split(new char[] { ','}, System.StringSplitOptions.RemoveEmptyEntries);
        }
        return m_disableSlots;
    }
}
