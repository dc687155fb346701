/*
 * Lazily loads the makeup table from a JSON asset once, and indexes its names by category.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class MakeUpBank
{
	const string k_bankFilePath = "MakeUp/MakeUpBank";
	static MakeUpBank s_instance;

	public Dictionary<string, MakeUpData> MakeUp = new Dictionary<string, MakeUpData>();
	public Dictionary<MakeUpCategory, List<string>> MakeUpByCategory = new Dictionary<MakeUpCategory, List<string>>();

	/// <summary>
	/// The first call creates and loads the shared instance; later calls return it without
	/// reloading.
	/// </summary>
	public static MakeUpBank GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new MakeUpBank();
			s_instance.Load();
		}
		return s_instance;
	}

	void Load()
	{
		MakeUp = JsonUtils.ParseJsonFileFromAsset<Dictionary<string, MakeUpData>>(k_bankFilePath);
		CreateOutfitsByCategoryDictionary();
	}

	/// <summary>
	/// Rebuilt from scratch each time. Entries whose category text matches no enum member are
	/// grouped under MakeUpCategory.COUNT, since GetCategory returns that value for them.
	/// </summary>
	void CreateOutfitsByCategoryDictionary()
	{
		MakeUpByCategory.Clear();
		foreach (var entry in MakeUp)
		{
			MakeUpCategory category = entry.Value.GetCategory();

			List<string> makeUpNames = null;
			if (!MakeUpByCategory.ContainsKey(category))
			{
				makeUpNames = new List<string>();
				MakeUpByCategory.Add(category, makeUpNames);
			}
			else
			{
				makeUpNames = MakeUpByCategory[category];
			}
			makeUpNames.Add(entry.Key);
		}
	}
}
