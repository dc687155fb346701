/*
 * A nail entry read from JSON; its category text is turned into the enum on first request and
 * cached.
 */
using UnityEngine;
using System;

public class NailsData
{
    public string Image { get; private set; }
    public string Category { get; private set; }
    public string IconKey { get; private set; }
    public string PairedKey { get; private set; }

    NailsCategory m_category = NailsCategory.COUNT;

    public NailsCategory GetCategory()
    {
        // The text is upper-cased before matching; text that names no member leaves COUNT and is
        // retried on each call.
        if (m_category == NailsCategory.COUNT && Enum.IsDefined(typeof(NailsCategory), Category.ToUpperInvariant()))
        {
            m_category = (NailsCategory)Enum.Parse(typeof(NailsCategory), Category.ToUpperInvariant());
        }
        return m_category;
    }
}
