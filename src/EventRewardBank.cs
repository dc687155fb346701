using System;
using System.Collections.Generic;
using System.Linq;
using LordeRix;
using UnityEngine;

/// <summary>
/// Manages rewards beign given at the end of an event
/// The rewards are each given with a lock in the LockBank, so that we can determing the progress easily
/// </summary>
public class EventRewardBank
{
	/// <summary>
	/// Type of the event, determines some custom functionality that may be required
	/// </summary>
	public enum EventRewardType
	{
		GENERIC,

		//Slot Machine
		COLORBOTTLE,

		//Glam Makeover
		BROWS,
		LIPS,
		MAKEUP,

		//Clothing Machine
		CLOTHING,

		// Dress Up Machine
		NAILS_POLISH,
		SELFIE
	};

	/// <summary>
	/// Information about an event, injests the JSON for ease of use
	/// </summary>
	public class EventRewardInfo : IUIGraphicProvider
	{
		public string Name;
		public EventRewardType Type;
		public string TypeVarient;
		public string ImageAtlas;
		public string ImageKey;
		public string SceneTextID;
		public string MasterTextID = "TEXT_ITEM_REWARD";

		public EventRewardInfo()
		{
		}

		/// <summary>
		/// Creates the reward info from its individual values, falling back to a generic type when the type name is unknown
		/// </summary>
		public EventRewardInfo(string in_name, string in_masterTextID, string in_type, string in_typeVarient, string in_imageAtlas, string in_imageKey, string in_sceneTextID)
		{
			Name = in_name;
			MasterTextID = in_masterTextID;
			TypeVarient = in_typeVarient;
			ImageAtlas = in_imageAtlas;
			ImageKey = in_imageKey;
			SceneTextID = in_sceneTextID;

			// Enum.IsDefined matches the exact member name, case included; any other spelling or a
			// numeric string becomes GENERIC. A null type name throws here.
			if (Enum.IsDefined(typeof(EventRewardType), in_type))
			{
				Type = (EventRewardType)Enum.Parse(typeof(EventRewardType), in_type);
			}
			else
			{
				Type = EventRewardType.GENERIC;
			}
		}

		/// <summary>
		/// Creates the UIRewardGraphic appropriate to the reward type
		/// </summary>
		/// <param name="in_container"></param>
		/// <returns></returns>
		public RectTransform CreateGraphic(RectTransform in_container)
		{
			// Reset on every call so the flag only reflects the most recent graphic created.
			invalidItem = false;
			switch (Type)
			{
				case EventRewardType.MAKEUP:
					{
						// The indexer throws when the name is missing rather than returning null,
						// so the null check only catches entries stored as null.
						MakeUpData makeUp = MakeUpBank.GetInstance().MakeUp[Name];
						if(makeUp == null)
						{
							invalidItem = true;
							return null;
						}						
						UIRewardGraphic graphic = new UIRewardGraphic(makeUp.IconKey, "MakeUpIcons");
						return graphic.CreateGraphic(in_container);
					}
				case EventRewardType.BROWS:
					{
						return GetColouredMakeupGraphic("Eyebrows").CreateGraphic(in_container);
					}
				case EventRewardType.LIPS:
					{
						// Some sets of Lips are now listed independently, handle that here as they are also given by this reward type
						// In all cases it is still lip colour
						if (MakeUpBank.GetInstance().MakeUp.ContainsKey(Name))
						{
							MakeUpData makeUp = MakeUpBank.GetInstance().MakeUp[Name];
							UIRewardGraphic graphic = new UIRewardGraphic(makeUp.IconKey, "MakeUpIcons");
							return graphic.CreateGraphic(in_container);
						}	
						return GetColouredMakeupGraphic("Lipstick").CreateGraphic(in_container);
					}
				case EventRewardType.COLORBOTTLE:
					{						
						return UIColorBottle.CreateGraphic(in_container, ColourGradientBank.GetInstance().GetGradient(TypeVarient));
					}
				case EventRewardType.CLOTHING:
					{						
						// Same as makeup: a missing outfit name throws here before the null check
						// is reached.
						OutfitData outfit = OutfitBank.GetInstance().Outfits[Name]; //Find clothing with same name

						if (outfit == null)
						{
							invalidItem = true;
							return null;
						}
						UIRewardGraphic graphic = new UIRewardGraphic(outfit.IconKey, "ClothingIcons");
						return graphic.CreateGraphic(in_container);
					}
				case EventRewardType.NAILS_POLISH:
				{
						string nailsAtlas = "GUINails";
						UIRewardGraphic graphic = new UIRewardGraphic("Tool_Nail_Polish", nailsAtlas, true);
						// The polish colour gradient is looked up by TypeVarient as the other tinted
						// rewards do, falling back to the reward name when no variant is given.
						graphic.SetColorGradient("Tool_Nail_Polish_Colour",nailsAtlas,ColourGradientBank.GetInstance().GetGradient(string.IsNullOrEmpty(TypeVarient) ? Name : TypeVarient));

						return graphic.CreateGraphic(in_container);
					}
				case EventRewardType.GENERIC:
					{
						UIRewardGraphic graphic;
						// A generic reward needs both atlas and key; otherwise a placeholder icon
						// is shown and the item is flagged invalid.
						if (ImageAtlas != null && ImageKey != null)
						{
							graphic = new UIRewardGraphic(ImageKey,ImageAtlas);
						}
						else
						{
							graphic = new UIRewardGraphic("Icon_Quit", "GUIGeneric");
							invalidItem = true;
						}

						return graphic.CreateGraphic(in_container);
					}
			}

			// Reached only by enum values with no case above, such as SELFIE.
			invalidItem = true;
			return null;
		}

		/// <summary>
		/// Creates a graohic based on a name of a colourable icon, and a matching reference to the colour palette
		/// Used for lipstick and eye shadow, which can be combined in different ways
		/// </summary>
		/// <param name="in_colorMenuPairingName"></param>
		/// <returns></returns>
		private UIRewardGraphic GetColouredMakeupGraphic(string in_colorMenuPairingName)
		{
			for (int i = 0; i < UIMakeUp.k_colourMenuPairings.Length; i++)
			{
				if (UIMakeUp.k_colourMenuPairings[i].m_uiElementName == in_colorMenuPairingName)
				{
					UIMakeUp.ColourMenuPairing colorMenuPairing = UIMakeUp.k_colourMenuPairings[i];
					UIRewardGraphic graphic = new UIRewardGraphic(colorMenuPairing.m_iconKey, "MakeUpIcons");

					// A missing gradient still returns the graphic, just flagged invalid.
					ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(TypeVarient);
					if (gradient == null)
					{
						invalidItem = true;
					}
					graphic.SetColorGradient(colorMenuPairing.m_colourIconKey,
						"MakeUpIcons",
						gradient);
					return graphic;
				}
			}

			// No pairing matched the given element name, so a placeholder is returned instead of
			// null.
			UIRewardGraphic backupGraphic = new UIRewardGraphic("Icon_Quit", "GUIGeneric");
			invalidItem = true;
			return backupGraphic;
		}

		public bool invalidItem { get; private set; }
	}

	// The File path to the initialisation file in the streaming assets data
	private const string k_initialBankFilePath = "Metadata/EventRewards";
	// The file path to the persistent file
	private const string k_persistentBankFilePath = "EventRewards";

	// The Static Singleton instance
	private static EventRewardBank s_instance;

	// All the event reward info
	private Dictionary<string, EventRewardInfo> m_rewards = new Dictionary<string, EventRewardInfo>();

	public EventRewardBank()
	{

	}

	/// <summary>
	/// Static retrieval of the singleton instance
	/// </summary>
	/// <returns></returns>
	public static EventRewardBank GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new EventRewardBank();

			// Attempt to load the persistence bank
			bool persistentLoadSuccessful = s_instance.LoadPersistantBank();

			// Load the default bank
			s_instance.LoadInitialBank();

			// If we couldn't load the persistent bank save the one we loaded in there
			if (!persistentLoadSuccessful)
				s_instance.SavePersistentBank();
		}

		return s_instance;
	}

	/// <summary>
	/// Loads the initialisation JSON object and parses it, into the script object
	/// </summary>
	public bool LoadInitialBank()
	{
		EventRewardInfo[] in_Rewards = LordeRix.JsonUtils.ParseJsonFileFromAsset<EventRewardInfo[]>(k_initialBankFilePath);

		for (int i = 0; i < in_Rewards.Length; ++i)
		{
			// Entries without a name are skipped because the name is both the dictionary key and
			// the lock id.
			if (string.IsNullOrEmpty(in_Rewards[i].Name))
				continue;

			DictionaryUtils.AddOrUpdate(m_rewards, in_Rewards[i].Name, in_Rewards[i]);
			CreateLock(in_Rewards[i]);
		}

		return true;
	}

	/// <summary>
	/// Loads a json formated persistent file tbat describes the Rewards bank configuration
	/// </summary>
	/// <returns></returns>
	public bool LoadPersistantBank()
	{
		// Try to load persistant file
		if (RuntimeFileUtils.DoesFileExist(k_persistentBankFilePath + ".json", RuntimeFileUtils.Location.PERSISTENT))
		{
			EventRewardInfo[] in_missions = LordeRix.JsonUtils.ParseJsonFileFromLocation<EventRewardInfo[]>(k_persistentBankFilePath, RuntimeFileUtils.Location.PERSISTENT);

			for (int i = 0; i < in_missions.Length; ++i)
			{
				// Unlike the initial load, nameless entries are not skipped here; a null name
				// would throw as a dictionary key.
				DictionaryUtils.AddOrUpdate(m_rewards, in_missions[i].Name, in_missions[i]);
				CreateLock(in_missions[i]);

			}
			return true;
		}

		// We failed to find the file, we should load the defaults object

		return false;

	}

	/// <summary>
	/// Saves the current mission state to the persistent file that has been loaded upon initialisation
	/// </summary>
	/// <returns></returns>
	public bool SavePersistentBank()
	{
		// Get a list of the events
		EventRewardInfo[] rewardList = new EventRewardInfo[m_rewards.Count];
		int idx = 0;

		// lists are discouraged in persistence storage due to the incapcitation of the attributes so we use this custom inject
		foreach (KeyValuePair<string, EventRewardInfo> mission in m_rewards)
		{
			rewardList[idx] = mission.Value;
			idx++;
		}

		RuntimeFileUtils.SaveDataToJsonFile<EventRewardInfo[]>(k_persistentBankFilePath, RuntimeFileUtils.Location.PERSISTENT, rewardList);
		return true;
	}

	/// <summary>
	/// Retrieves the next item that is to be given as a reward
	/// </summary>
	/// <returns></returns>
	public EventRewardInfo GetNextEventReward()
	{
		// Returns the first reward still locked in dictionary enumeration order, which is not
		// guaranteed to match file order.
		foreach(KeyValuePair<string, EventRewardInfo> pair in m_rewards)
		{
			if (LockBank.GetInstance().IsLocked(pair.Key))
				return pair.Value;
		}
		return null;
	}

	/// <summary>
	/// Retunrs the total number of rewards we have babnked
	/// </summary>
	/// <returns></returns>
	public int GetTotalNumberOfRewardsGiven()
	{
		int totalRewards = 0;

		foreach (KeyValuePair<string, EventRewardInfo> pair in m_rewards)
		{
			// A reward counts as given once its lock is open.
			if (!LockBank.GetInstance().IsLocked(pair.Key))
				totalRewards += 1;
		}
		return totalRewards;
	}

	/// <summary>
	/// Creates a lock for the item if one hasn't been created already
	/// </summary>
	/// <param name="info"></param>
	private void CreateLock(EventRewardInfo info)
	{
		var lockBank = LockBank.GetInstance();
		// Locks that already exist keep their state, so reloading never relocks a reward already
		// given.
		if (!lockBank.DoesLockExist(info.Name))
		{
			lockBank.AddLock(info.Name, info.ImageAtlas, info.ImageKey, 0, null, false, true, 201710230);
		}
	}

	/// <summary>
	/// Creates all the graphic versions of the items to detect if any of them are set to display invalid items (i.e. reward type is a lock)
	/// </summary>
	private void ValidateJSON()
	{
		int invalidItemCount = 0;
		// Needs an object named "DynamicCanvas" in the scene; without one this throws.
		RectTransform dynamicCanvas = GameObject.Find("DynamicCanvas").GetComponent<RectTransform>();

		List<RectTransform> spawnedTransforms = new List<RectTransform>();
		foreach (EventRewardInfo mission in m_rewards.Values)
		{
			// Graphics are only built to set invalidItem; all are destroyed below, and null
			// results are skipped there.
			spawnedTransforms.Add(mission.CreateGraphic(dynamicCanvas));
			if (mission.invalidItem)
			{
				invalidItemCount++;
			}
		}

		foreach (RectTransform spawned in spawnedTransforms)
		{
			if (spawned != null)
			{
				UnityEngine.Object.Destroy(spawned.gameObject);
			}
		}

		spawnedTransforms.Clear();
	}
}
