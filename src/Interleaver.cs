using System.Collections.Generic;
using UnityEngine;

/*
Type 0 - Backgrounds
Type 1 - Background decoration
Type 1 - Foreground decoration
Type 2 - Neutrals
Type 3 - Announcers
Type 4 - Commentators
Type 5 - Contestants
Type 6 - Elements (balls, bats)
Type 7 - VFX
Type 8 - T-safe
Type 9 - Misc 3rd party. DO NOT USE
*/

//This layering fails currently in legs because spine and non spine objects can't be interleaved together
public class Interleaver
{
	/// <summary>
	/// One list per type, in insertion order.
	/// </summary>
	List<Object>[] m_sortedByType;

	public Interleaver(int in_types)
	{
		m_sortedByType = new List<Object>[in_types];
		for (int i = 0; i < in_types; ++i)
		{
			m_sortedByType[i] = new List<Object>();
		}
	}

	public void AddObject(Object in_object, int in_type)
	{
		m_sortedByType[in_type].Add(in_object);
	}

	/// <summary>
	/// Each pass walks the pattern: entry n takes the next item of type n, entry -n-1 takes all
	/// remaining items of type n. Passes repeat until one adds nothing, then types absent from the
	/// pattern are appended in type order. Types 0 with A,B and 1 with C,D under pattern {0,1} give
	/// A C B D.
	/// </summary>
	public List<Object> GetInterleavedList(int[] in_pattern)
	{
		List<Object> result = new List<Object>();

		int[] currentIndex = new int[m_sortedByType.Length];

		int itemsAdded;

		do
		{
			itemsAdded = 0;
			for (int i = 0; i < in_pattern.Length; ++i)
			{
				int type = (in_pattern[i] < 0) ? -in_pattern[i] - 1 : in_pattern[i];
				bool repeat = true;
				while (repeat && currentIndex[type] < m_sortedByType[type].Count)
				{
					result.Add(m_sortedByType[type][currentIndex[type]]);

					++currentIndex[type];
					++itemsAdded;

					if (in_pattern[i] >= 0)
					{
						repeat = false;
					}
				}
			}
		}
		while (itemsAdded > 0);

		for (int i = 0; i < m_sortedByType.Length; ++i)
		{
			while (currentIndex[i] < m_sortedByType[i].Count)
			{
				result.Add(m_sortedByType[i][currentIndex[i]]);
				++currentIndex[i];
			}
		}

		return result;
	}

	public static void SortElementsInContainer(Transform in_container, int[] in_sortPattern, string in_listName = null)
	{
		// Ten slots, so every Type here must be 0 to 9.
		Interleaver interleaver = new Interleaver(10);

		InterleaverSortType[] toSort = in_container.GetComponentsInChildren<InterleaverSortType>();
		for (int i = 0; i < toSort.Length; ++i)
		{
			// Nested tagged objects are also taken, and all end up as direct children of the
			// container.
			toSort[i].transform.SetParent(null);
			interleaver.AddObject(toSort[i].transform, toSort[i].Type);
		}

		List<Object> saveIt4MeLater = interleaver.GetInterleavedList(in_sortPattern);
		for (int i = 0; i < saveIt4MeLater.Count; ++i)
		{
			Transform sortedChild = saveIt4MeLater[i] as Transform;
			sortedChild.SetParent(in_container);
			// Sorted objects are appended after any untagged children.
			sortedChild.SetAsLastSibling();
		}
	}

	public static string GenerateReport()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();



		return builder.ToString();
	}
}
