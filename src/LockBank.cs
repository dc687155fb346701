using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

/// <summary>
/// Process-wide store of named locks, loaded from saved state and then from bundled metadata.
/// </summary>
public class LockBank
{
    private const string k_initialLockFilePath = "Metadata/Locks";
    private const string k_persistentLockFilePath = "Locks";

    private static LockBank s_instance;

    /// <summary>
    /// The metrics strings returned by GetLockTypeMetricsFormat depend on these names, so renaming
    /// or reordering values changes reported data.
    /// </summary>
    public enum LockType
    {
        // Lock descriptions and their corresponding mtrics format string coming direct from FINCH
        // We should try and keep these consistent, especially as to option 4+
        NONE = 0, //free - unlocked immediately or won through gameplay
        GENERIC,  //blank - this includes event coins and online leaderboard triggered unlocks
        COST,     //coins
        IAP,      //iap
        COST_AND_IAP, //coins_iap
        REWARDVIDEO, //rv
        COUNT
    };

    public class LockInfo
    {
        public string Name;
        public bool Locked = true;
        public string ImageAtlas;
        public string ImageKey;
        public bool RewardVideo;
        public bool NewUnlock;
        public int Cost;
        public string IAP;
        public int Version;
        private bool m_tempLocked = true;
        private string m_tempCategory = null;

        public LockInfo() { }
        public LockInfo(string in_name, string in_imageAtlas, string in_imageKey, int in_cost, string in_iap, bool in_rewardVideo, bool in_locked, int in_version)
        {
            Name = in_name;
            ImageAtlas = in_imageAtlas;
            ImageKey = in_imageKey;
            Locked = in_locked;
            Cost = in_cost;
            IAP = in_iap;
            RewardVideo = in_rewardVideo;
            Version = in_version;
        }

        // Temp lock is cleared on restart. Setting this lock does not impact regular lock state.
        public bool IsTempLocked()  
        {
            return m_tempLocked;
        }

        public void SetTempLocked(bool locked)
        {
            m_tempLocked = locked;
        }

        public void SetTempCategory(string in_category)
        {
            m_tempCategory = in_category;
        }

        public string GetTempCategory()
        {
            return m_tempCategory;
        }

        /// <summary>
        /// The type is derived, not stored. A positive cost wins over reward video, so Cost 50 with
        /// RewardVideo true reports COST, and COST_AND_IAP when IAP is also set.
        /// </summary>
        public LockType lockType
        {
            get
            {
                if (Cost > 0)
                {
                    if (IAP == null)
                    {
                        return LockType.COST;
                    }
                    else
                    {
                        return LockType.COST_AND_IAP;
                    }
                }
                else if (RewardVideo)
                {
                    return LockType.REWARDVIDEO;
                }
                else if (IAP != null)
                {
                    return LockType.IAP;
                }
                else
                {
                    // lock has no cost, bpth thise says there is so sonething it costs,
                    // or a method of unlocking through gameplay, thus not avaialble through simply giving acces
                    return LockType.GENERIC;
                }
            }
        }
    };

    private Dictionary<string, LockInfo> m_locks = new Dictionary<string, LockInfo>();

    // Increased whenever the underlying data has changed
    public int Generation { get; private set; } 

    public LockBank()
    {

    }

    // internal conversion to FINCH formats
    public static string GetLockTypeMetricsFormat(LockType lockType)
    {
        switch (lockType)
        {
            // Any value with no case of its own, including COUNT, reports as "free".
            default:
            case LockType.NONE:
                return "free";
            case LockType.REWARDVIDEO:
                return "rv";
            case LockType.IAP:
                return "iap";
            case LockType.GENERIC:
                return "event";
            case LockType.COST:
                return "coins";
            case LockType.COST_AND_IAP:
                return "coins_iap";
        }

    }

    /// <summary>
    /// The saved file is loaded before the bundled file, so saved lock state wins; the bundled file
    /// only adds new names and overwrites Cost on existing ones.
    /// </summary>
    public static LockBank GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new LockBank();
            s_instance.Generation = 0;

            // Start by loading any persistent saved data
            bool loadedPersistentFile = s_instance.LoadPersistentLocks();

            // Load initial data so we start up
            s_instance.LoadInitialLocks();

            // If we don't have a persistent lock file yet, make one from the current state (which will startoff with locks' inital state)
            if (!loadedPersistentFile)
            {
                // First run writes the merged state so later runs find a persistent file.
                s_instance.SavePersistentLocks();
            }

            // Load our event rewards for unlocks through events
            EventRewardMetadata.GetInstance();
        }
        return s_instance;
    }

    public bool LoadInitialLocks()
    {
        // The bundled file must parse to an array; if it is null the loop throws.
        LockInfo[] initialLocks = JsonUtils.ParseJsonFileFromAsset<LockInfo[]>(k_initialLockFilePath);

        for (int i = 0; i < initialLocks.Length; ++i)
        {
            // Entries with no name are skipped, since the name is the dictionary key.
            if (string.IsNullOrEmpty(initialLocks[i].Name)) continue;

            if (!m_locks.ContainsKey(initialLocks[i].Name))
            {
                m_locks.Add(initialLocks[i].Name, initialLocks[i]);
            }
            else
            {
                LockInfo linfo = m_locks[initialLocks[i].Name];
                // Only Cost is taken from the bundled data for a lock that already exists, so a
                // price change reaches players who already have a save.
                linfo.Cost = initialLocks[i].Cost;
            }
        }
        Generation++;
        return true;
    }

    public bool LoadPersistentLocks()
    {
        // The existence check uses the file name with its extension, while loading and saving use
        // the path without it.
        if (RuntimeFileUtils.DoesFileExist("Locks.json", RuntimeFileUtils.Location.PERSISTENT))
        {
            LockInfo[] persistantLocks = JsonUtils.ParseJsonFileFromLocation<LockInfo[]>(k_persistentLockFilePath, RuntimeFileUtils.Location.PERSISTENT);

            for (int i = 0; i < persistantLocks.Length; ++i)
            {
                m_locks.AddOrUpdate(persistantLocks[i].Name, persistantLocks[i]);
            }
            Generation++;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool SavePersistentLocks()
    {
        LockInfo[] persistantLocks = new LockInfo[m_locks.Count];
        int counter = 0;

        foreach (KeyValuePair<string, LockInfo> kvp in m_locks)
        {
            persistantLocks[counter] = kvp.Value;
            ++counter;
        }

        RuntimeFileUtils.SaveDataToJsonFile(k_persistentLockFilePath, RuntimeFileUtils.Location.PERSISTENT, persistantLocks);
        return true;
    }

    public bool AddLock(string in_name, string in_imageAtlas, string in_imageKey, int in_cost, string in_iap, bool in_rewardVideo, bool in_locked, int in_version)
    {
        // Returns false on an empty name or a duplicate; an existing lock is never replaced here.
        if (string.IsNullOrEmpty(in_name) || m_locks.ContainsKey(in_name)) return false;

        m_locks.Add(in_name, new LockInfo(in_name, in_imageAtlas, in_imageKey, in_cost, in_iap, in_rewardVideo, in_locked, in_version));
        Generation++;
        
        return true;
    }

    /// <summary>
    /// Each in_update flag picks whether its value overwrites an existing lock. For a new lock
    /// every value is used, whatever the flags say.
    /// </summary>
    public bool AddOrUpdateLock(string in_name, bool in_updateImageAtlas, string in_imageAtlas, bool in_updateImageKey, string in_imageKey, bool in_updateCost, int in_cost, bool in_updateIAP, string in_iap, 
        bool in_updateRV, bool in_rewardVideo, bool in_updateLocked, bool in_locked, bool in_updateVersion, int in_version)
    {
        if (string.IsNullOrEmpty(in_name)) return false;

        if (!m_locks.ContainsKey(in_name))
        {
            m_locks.Add(in_name, new LockInfo(in_name, in_imageAtlas, in_imageKey, in_cost, in_iap, in_rewardVideo, in_locked, in_version));
        }
        else
        {
            LockInfo linfo = m_locks[in_name];
            if (in_updateImageAtlas)    linfo.ImageAtlas = in_imageAtlas;
            if (in_updateImageKey)      linfo.ImageKey = in_imageKey;
            if (in_updateCost)          linfo.Cost = in_cost;
            if (in_updateIAP)           linfo.IAP = in_iap;
            if (in_updateRV)            linfo.RewardVideo = in_rewardVideo;
            if (in_updateLocked)        linfo.Locked = in_locked;
            if (in_updateVersion)       linfo.Version = in_version;
        }

        Generation++;
        return true;
    }

    // To call when due to version control we want to remove locks from minor updates that are not the most recent version
    // for example, to control locks so that users updating will get the latest locks if we had made a change to something
    // from a few version ago that hadn't been saved because it was a VCS exit case.
    // in_removeNegativeVersionLocks is for further granulatrity, at the risk of invalidating existing locks, for internal item locks
    public bool RemoveLocksBelowVersion(int in_version, bool in_removeNegativeVersionLocks)
    {
        List<string> removeCache = new List<string>();
        foreach (KeyValuePair<string, LockInfo> lock_info in m_locks)
        {
            // Non-negative versions below in_version are removed. Negative versions go only when
            // the flag is set and the value lies strictly between -in_version and 0; with
            // in_version 10, -3 is removed and -12 is kept.
            if ((lock_info.Value.Version >= 0 && lock_info.Value.Version < in_version)
                || ( in_removeNegativeVersionLocks && lock_info.Value.Version < 0 && lock_info.Value.Version > -in_version ) ) // add the sign invert, as these are negative
            {
                removeCache.Add(lock_info.Key);
            }
        }
        // Removal happens after the loop because a Dictionary cannot change while it is being
        // enumerated.
        for (int i = 0; i < removeCache.Count; ++i)
        {
            m_locks.Remove(removeCache[i]);
        }
        return true;
    }


    public bool DoesLockExist(string in_name)
    {
        return m_locks.ContainsKey(in_name);
    }

    public bool IsLocked(string in_name)
    {
        LockInfo info;
        if(m_locks.TryGetValue(in_name, out info))
        {
            // An unknown name counts as unlocked. A temp unlock makes a lock read as open without
            // touching Locked, and the temp unlock is not saved.
            return (info.Locked && info.IsTempLocked() == true); // Need to be looked as ariginal lock and also as temp lock
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Generation and the save change only when the state really flips; an unknown or already open
    /// lock returns false.
    /// </summary>
    public bool Unlock(string in_name, bool in_save = true)
    {
        if (m_locks.ContainsKey(in_name) && m_locks[in_name].Locked)
        {
            m_locks[in_name].Locked = false;
            if (in_save)
            {
                SavePersistentLocks();
            }
            Generation++;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// in_save is ignored; temp state is never written to disk.
    /// </summary>
    public bool TempUnlock(string in_name, bool in_save = true)
    {
        LockInfo info;
        if (m_locks.TryGetValue(in_name, out info) && info.IsTempLocked() == true)
        {
            info.SetTempLocked(false);
            Generation++;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Bumps Generation once for each lock it releases and always returns true, even when nothing
    /// matched.
    /// </summary>
    public bool TempUnlockCategory(string in_name, bool in_save = true)
    {
        foreach (var lock_info in m_locks)
        {
            if (lock_info.Value.IsTempLocked() == true && lock_info.Value.GetTempCategory() == in_name)
            {
                lock_info.Value.SetTempLocked(false);
                Generation++;
            }
        }
        return true;
    }

    public bool SetTempCategory(string in_name, string in_category)
    {
        if(m_locks.ContainsKey(in_name))
        {
            m_locks[in_name].SetTempCategory(in_category);
            return true;
        }
        else
        {
            return false;
        }
    }

    public string GetTempCategory(string in_name)
    {
        if (m_locks.ContainsKey(in_name))
        {
            return m_locks[in_name].GetTempCategory();
        }
        else
        {
            return string.Empty;
        }
    }
    // lock back any temp cleared locks
    public void RelockAllTempLocks()
    {
        // Generation is not bumped here, so watchers that compare generations will not see a
        // relock.
        foreach (var lock_info in m_locks)
        {
            lock_info.Value.SetTempLocked(true);
        }
    }

    public bool Lock(string in_name, bool in_save = true)
    {
        if (m_locks.ContainsKey(in_name) && !m_locks[in_name].Locked)
        {
            m_locks[in_name].Locked = true;
            Generation++;
            if (in_save)
            {
                SavePersistentLocks();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsNewUnlock(string in_name)
    {
        return m_locks.ContainsKey(in_name) && m_locks[in_name].NewUnlock == true;
    }

    public bool SetNewUnlock(string in_name, bool in_new, bool in_saveIfChanged = true)
    {
        if (m_locks.ContainsKey(in_name))
        {
            if(m_locks[in_name].NewUnlock != in_new)
            {
                m_locks[in_name].NewUnlock = in_new;
                Generation++;
                if (in_saveIfChanged)
                {
                    SavePersistentLocks();
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public int GetCost(string in_name)
    {
        return m_locks.ContainsKey(in_name) ? m_locks[in_name].Cost : 0;
    }

    public LockType GetLockType(string in_name)
    {
        return m_locks.ContainsKey(in_name) ? m_locks[in_name].lockType : LockType.NONE;
    }

    public void UnlockAll()
    {

    }

    /// <summary>
    /// Only locks whose Locked flag is set are candidates, temp state aside. Returns an empty
    /// string when none match.
    /// </summary>
    public string GetRandomLockOfType(LockType lockType)
    {
        // set up potential locks
        List<string> potentialLocks = new List<string>();
        foreach (KeyValuePair<string, LockInfo> lock_info in m_locks)
        {
            // add our lock to the list of potential locks
            if (lock_info.Value.lockType == lockType && lock_info.Value.Locked)
            {
                potentialLocks.Add(lock_info.Key);
            }
        }

        if (potentialLocks.Count == 0)
        {
            return string.Empty;
        }
        else
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays in
            // range.
            return potentialLocks[UnityEngine.Random.Range(0, potentialLocks.Count)];
        }
    }

    /// <summary>
    /// Returns null for an unknown name.
    /// </summary>
    public LockInfo GetLockInfo( string name )
    {
        LockInfo info = null;
        m_locks.TryGetValue( name, out info );
        return info;
    }

    public void IncreaseGeneration()
    {
        Generation++;
    }
}
