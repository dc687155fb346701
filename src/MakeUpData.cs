/*
 * Holds one makeup entry's deserialised fields and turns its Category text into a MakeUpCategory
 * on demand.
 */
using System;
using System.Collections.Generic;
using LordeRix;

public class MakeUpData
{
	public class Slot
	{
		public string Attachment;
		public string Image;
	}

	public string Category { get; private set; }
	public string IconKey { get; private set; }
	public string PairedKey { get; private set; }
	public string ThemeKey { get; private set; }
	public Dictionary<string, Slot> Slots { get; private set; }

	/// <summary>
	/// COUNT means unresolved; the text is upper-cased before matching, and text naming no member
	/// keeps COUNT and is re-checked on each call.
	/// </summary>
	MakeUpCategory m_category = MakeUpCategory.COUNT;

	public MakeUpCategory GetCategory()
	{
		if (m_category == MakeUpCategory.COUNT)
		{
			if (Enum.IsDefined(typeof(MakeUpCategory), Category.ToUpperInvariant()))
			{
				m_category = (MakeUpCategory)Enum.Parse(typeof(MakeUpCategory), Category.ToUpperInvariant());
			}
		}
		return m_category;
	}
}
