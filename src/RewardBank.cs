/*
 * Tracks levelled score progress for named rewards, plus a set of boolean validations, in one
 * shared instance whose state is merged from a bundled asset and a persistent JSON save.
 * GetInstance loads the save first and then the asset, so asset entries only fill names the save
 * lacks and saved progress wins. Adding score walks a reward through laps and levels, and any
 * validation names its levels emit are switched on in the validation table. Each change to a plain
 * validation reruns the compound pass, which derives every compound's progress and flag from its
 * listed validations. Apart from the first-run save in GetInstance, the file is written only when
 * a caller passes a save flag or calls SavePersistentRewards.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LordeRix;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Audio;

public class RewardBank
{
    private const string k_initialRewardFilePath = "Metadata/Rewards";
    private const string k_persistentRewardFilePath = "Rewards";

    private static RewardBank s_instance;

    /// <summary>
    /// Rewards keyed by name. Clones added from the asset are separate entries, but they share
    /// their source's level arrays.
    /// </summary>
    private Dictionary<string, RewardInfo> m_rewards = new Dictionary<string, RewardInfo>();
    /// <summary>
    /// Single named flags. A reward level can name one of these, so clearing a lap at that level
    /// sets it.
    /// </summary>
    private Dictionary<string, ValidationInfo> m_validations = new Dictionary<string, ValidationInfo>();
    /// <summary>
    /// Derived entries whose Progress and Validated are recomputed from m_validations by
    /// UpdateCompoundValidations rather than set directly.
    /// </summary>
    private Dictionary<string, CompoundValidationInfo> m_compoundValidations = new Dictionary<string, CompoundValidationInfo>();

    public RewardBank()
    {

    }

    /// <summary>
    /// Load order matters: persistent data goes in first, so LoadInitialRewards, which only adds
    /// missing names, cannot overwrite saved progress, while entries that exist only in the asset
    /// still appear.
    /// </summary>
    public static RewardBank GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new RewardBank();

            // Start by loading any persistent saved data
            bool loadedPersistentFile = s_instance.LoadPersistentRewards();

            // Load initial data so we start up
            s_instance.LoadInitialRewards();

            // If we don't have a persistent lock file yet, make one from the current state (which will startoff with locks' inital state)
            if (!loadedPersistentFile)
            {
                // On first run this writes the asset state out, so later runs take the persistent
                // path.
                s_instance.SavePersistentRewards();
            }
        }
        return s_instance;
    }

    public bool LoadInitialRewards()
    {
        RewardBankData initialRewards = JsonUtils.ParseJsonFileFromAsset<RewardBankData>(k_initialRewardFilePath);

        // Entries with no name are skipped. A name already loaded from the save keeps its saved
        // object, and the asset copy of it is not stored.
        for (int i = 0; i < initialRewards.Rewards.Length; ++i)
        {
            if (string.IsNullOrEmpty(initialRewards.Rewards[i].Name)) continue;

            if (!m_rewards.ContainsKey(initialRewards.Rewards[i].Name))
            {
                m_rewards.Add(initialRewards.Rewards[i].Name, initialRewards.Rewards[i]);
            }
            else
            {
                RewardInfo rinfo = m_rewards[initialRewards.Rewards[i].Name];
            }
            initialRewards.Rewards[i].CalculateTotalScore();
        }

        // Each missing clone name gets a copy of the source's settings and current progress. A
        // source name that is not loaded gives no clones, and names already present, such as
        // clones restored from the save, are left alone.
        foreach (var kvp in initialRewards.RewardClones)
        {
            RewardInfo source;
            if (m_rewards.TryGetValue(kvp.Key, out source) == true)
            {
                for (int i = 0; i < kvp.Value.Length; ++i)
                {
                    if (m_rewards.ContainsKey(kvp.Value[i]) == false)
                    {
                        RewardInfo newReward = new RewardInfo(kvp.Value[i], source);
                        m_rewards.Add(kvp.Value[i], newReward);
                    }
                }
            }
            else
            {

            }
        }

        for (int i = 0; i < initialRewards.Validations.Length; ++i)
        {
            if (string.IsNullOrEmpty(initialRewards.Validations[i].Name)) continue;

            if (!m_validations.ContainsKey(initialRewards.Validations[i].Name))
            {
                m_validations.Add(initialRewards.Validations[i].Name, initialRewards.Validations[i]);
            }
            else
            {
                ValidationInfo rinfo = m_validations[initialRewards.Validations[i].Name];
            }
        }

        for (int i = 0; i < initialRewards.CompoundValidations.Length; ++i)
        {
            if (string.IsNullOrEmpty(initialRewards.CompoundValidations[i].Name)) continue;

            if (!m_compoundValidations.ContainsKey(initialRewards.CompoundValidations[i].Name))
            {
                m_compoundValidations.Add(initialRewards.CompoundValidations[i].Name, initialRewards.CompoundValidations[i]);
            }
            else
            {
                CompoundValidationInfo rinfo = m_compoundValidations[initialRewards.CompoundValidations[i].Name];
            }
        }

        // Rebuilt after merging so compound state reflects validations from both the save and the
        // asset.
        UpdateCompoundValidations();
        return true;
    }

    public bool LoadPersistentRewards()
    {
        // Existence is checked by file name with extension, while parsing uses the bare path. A
        // missing file returns false, which tells GetInstance to write one.
        if (RuntimeFileUtils.DoesFileExist("Rewards.json", RuntimeFileUtils.Location.PERSISTENT))
        {
            RewardBankData persistantRewards = JsonUtils.ParseJsonFileFromLocation<RewardBankData>(k_persistentRewardFilePath, RuntimeFileUtils.Location.PERSISTENT);

            for (int i = 0; i < persistantRewards.Rewards.Length; ++i)
            {
                m_rewards.AddOrUpdate(persistantRewards.Rewards[i].Name, persistantRewards.Rewards[i]);
                // Rebuilds the cumulative and completion totals from the loaded Level, Lap and
                // Score.
                persistantRewards.Rewards[i].CalculateTotalScore();
            }

            for (int i = 0; i < persistantRewards.Validations.Length; ++i)
            {
                m_validations.AddOrUpdate(persistantRewards.Validations[i].Name, persistantRewards.Validations[i]);
            }

            for (int i = 0; i < persistantRewards.CompoundValidations.Length; ++i)
            {
                m_compoundValidations.AddOrUpdate(persistantRewards.CompoundValidations[i].Name, persistantRewards.CompoundValidations[i]);
            }

            UpdateCompoundValidations();

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Flattens all three dictionaries into arrays. RewardClones is left null, so clones are saved
    /// as plain rewards and come back as such.
    /// </summary>
    public bool SavePersistentRewards()
    {
        RewardBankData persistantRewards = new RewardBankData();

        persistantRewards.Rewards = new RewardInfo[m_rewards.Count];
        persistantRewards.Validations = new ValidationInfo[m_validations.Count];
        persistantRewards.CompoundValidations = new CompoundValidationInfo[m_compoundValidations.Count];
        int counter = 0;

        foreach (KeyValuePair<string, RewardInfo> kvp in m_rewards)
        {
            persistantRewards.Rewards[counter] = kvp.Value;
            ++counter;
        }

        counter = 0;

        foreach (KeyValuePair<string,ValidationInfo> kvp in m_validations)
        {
            persistantRewards.Validations[counter] = kvp.Value;
            ++counter;
        }

        counter = 0;

        foreach (KeyValuePair<string, CompoundValidationInfo> kvp in m_compoundValidations)
        {
            persistantRewards.CompoundValidations[counter] = kvp.Value;
            ++counter;
        }

        RuntimeFileUtils.SaveDataToJsonFile(k_persistentRewardFilePath, RuntimeFileUtils.Location.PERSISTENT, persistantRewards);
        return true;
    }

    

    public bool DoesRewardExist(string in_name)
    {
        return m_rewards.ContainsKey(in_name);
    }

    public bool IsComplete(string in_name)
    {
        // A reward is complete once Level reaches the level count. With RepeatFinalLevel set,
        // AddScore never moves Level past the last index, so such a reward never reports complete
        // through scoring.
        return (m_rewards.ContainsKey(in_name) && m_rewards[in_name].Level >= m_rewards[in_name].LevelTarget.Length);
    }

    /// <summary>
    /// Unknown names give 0 here and in the two queries below, the same as a reward with no
    /// progress.
    /// </summary>
    public float GetRewardOverallProgress(string in_name)
    {
        if (m_rewards.ContainsKey(in_name))
        {
            return m_rewards[in_name].GetOverallProgress();
        }
        else
        {
            return 0;
        }
    }

    public float GetScoreAsOverallProgress(string in_name, float in_score)
    {
        if (m_rewards.ContainsKey(in_name))
        {
            return m_rewards[in_name].GetScoreAsOverallProgress(in_score);
        }
        else
        {
            return 0;
        }
    }

    public float GetRewardCumulativeScore(string in_name)
    {
        if (m_rewards.ContainsKey(in_name))
        {
            return m_rewards[in_name].GetCumulativeScore();
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Ordered from narrowest to widest. RewardInfo.Reset relies on this order through its &gt;=
    /// checks, so any new value must keep it.
    /// </summary>
    public enum ResetType
    {
        TO_LAP,
        TO_LEVEL,
        TO_START,
    };

    /// <summary>
    /// Each validation name the reward emits goes through Validate without saving, and the file is
    /// written at most once at the end. An unknown name returns a zeroed result with null
    /// Validations.
    /// </summary>
    public RewardInfo.ScoreResult AddScore(string in_name, float in_score, bool in_save = false)
    {
        if (m_rewards.ContainsKey(in_name))
        {
            RewardInfo reward = m_rewards[in_name];
            RewardInfo.ScoreResult result = reward.AddScore(in_score);

            if (result.Validations != null)
            {
                for (int i = 0; i < result.Validations.Count; ++i)
                {
                    Validate(result.Validations[i]);
                }
            }

            if (in_save)
            {
                SavePersistentRewards();
            }

            return result;
        }
        else
        {
            return new RewardInfo.ScoreResult();
        }
        
    }

    public bool ResetScore(string in_name, ResetType in_type, bool in_save = false)
    {
        if (m_rewards.ContainsKey(in_name))
        {
            m_rewards[in_name].Reset(in_type);
            if (in_save)
            {
                SavePersistentRewards();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Matches Category exactly, so rewards with a null or empty category are never reset. Nothing
    /// is saved here.
    /// </summary>
    public void ResetScoreForCategory(string in_name, RewardBank.ResetType in_type, bool in_save = false)
    {
        foreach(var reward_info in m_rewards)
        {
            if (!string.IsNullOrEmpty(reward_info.Value.Category) && reward_info.Value.Category == in_name)
            {
                reward_info.Value.Reset(in_type);
            }
        }
    }

    /// <summary>
    /// Returns true for any known name, even if it was already set. Compounds are recomputed, and
    /// the optional save is done, only when the flag actually changes.
    /// </summary>
    public bool Validate(string in_validation, bool in_save = false)
    {
        if (m_validations.ContainsKey(in_validation))
        {
            if (m_validations[in_validation].Validated == false)
            {
                m_validations[in_validation].Validated = true;
                UpdateCompoundValidations();
                if (in_save)
                {
                    SavePersistentRewards();
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Mirror of Validate: true for any known name, with a recompute and optional save only on a
    /// true-to-false change.
    /// </summary>
    public bool ClearValidation(string in_validation, bool in_save = false)
    {
        if (m_validations.ContainsKey(in_validation))
        {
            if (m_validations[in_validation].Validated == true)
            {
                m_validations[in_validation].Validated = false;
                UpdateCompoundValidations();
                if (in_save)
                {
                    SavePersistentRewards();
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Clears every set validation in the category. It then recomputes compounds and saves once,
    /// and only if at least one flag changed.
    /// </summary>
    public void ClearValidationForCategory(string in_category, bool in_save = false)
    {
        bool save = false;
        foreach (var validation_info in m_validations)
        {
            if (validation_info.Value.Category == in_category && validation_info.Value.Validated)
            {
                validation_info.Value.Validated = false;
                save = true;
            }
        }
        if (save)
        {
            UpdateCompoundValidations();
            if (in_save)
            {
                SavePersistentRewards();
            }
        }
    }

    public bool IsValidated(string in_validation)
    {
        return m_validations.ContainsKey(in_validation) && m_validations[in_validation].Validated;
    }

    /// <summary>
    /// Progress is the fraction of a compound's listed names that exist and are validated, and
    /// unknown names count as not validated. For example, three names with two validated give 0.667
    /// and Validated false. An empty list gives Progress 1 and Validated true.
    /// </summary>
    private void UpdateCompoundValidations()
    {
        foreach(KeyValuePair<string, CompoundValidationInfo> kvp in m_compoundValidations)
        {
            int validCounter = 0;
            for(int i = 0; i < kvp.Value.Validations.Length; ++i)
            {
                if (m_validations.ContainsKey(kvp.Value.Validations[i]) && m_validations[kvp.Value.Validations[i]].Validated)
                {
                    ++validCounter;
                }
            }
            kvp.Value.Progress = kvp.Value.Validations.Length > 0 ? (float)validCounter / (float)kvp.Value.Validations.Length : 1f;
            kvp.Value.Validated = (validCounter == kvp.Value.Validations.Length);
        }
    }

    public bool IsCompoundValidated(string in_validation)
    {
        return m_compoundValidations.ContainsKey(in_validation) && m_compoundValidations[in_validation].Validated;
    }

    public float GetCompoundValidationProgress(string in_validation)
    {
        return m_compoundValidations.ContainsKey(in_validation) ? m_compoundValidations[in_validation].Progress : 0f;
    }

    /// <summary>
    /// Builds name.percent pairs joined by a dash, with the percent truncated: progress 0.667
    /// becomes 66, giving for example a.66-b.100. Order follows dictionary enumeration, and an
    /// empty table gives an empty string.
    /// </summary>
    public string GetAllCompoundValidationProgressMetricsFormatted()
    {
        var metricsProgress = new StringBuilder();
        int counter = 0;
        foreach (KeyValuePair<string, CompoundValidationInfo> kvp in m_compoundValidations)
        {
            metricsProgress.Append(kvp.Key);
            metricsProgress.Append('.');
            metricsProgress.Append((int)(kvp.Value.Progress * 100) );
            if (counter < m_compoundValidations.Count - 1)
            {
                metricsProgress.Append("-");
            }
            ++counter;
        }
        return metricsProgress.ToString();
    }

    /// <summary>
    /// Progress through a ladder of levels, each needing LevelTarget score per lap for a number of
    /// laps taken from LevelLaps. Level, Lap and Score are the live position, and Score is the
    /// carry within the current lap.
    /// </summary>
    public class RewardInfo
    {
        public string Name;
        public string Category;
        public float[] LevelTarget;
        public int[] LevelLaps;
        /// <summary>
        /// Paid per cleared lap and indexed by level, reusing the last value past the array's end,
        /// then multiplied by RewardBase.
        /// </summary>
        public float[] LevelReward;
        /// <summary>
        /// Validation name emitted for every lap cleared at the matching level. Null or missing
        /// entries emit nothing.
        /// </summary>
        public string[] LevelValidation;
        public float RewardBase = 1;
        /// <summary>
        /// When set, the last level repeats without end instead of finishing the reward.
        /// </summary>
        public bool RepeatFinalLevel;

        public int Level;
        public int Lap;
        public float Score;
        /// <summary>
        /// Running total of score earned toward completion across all levels, rebuilt by
        /// CalculateTotalScore.
        /// </summary>
        private float CumulativeScore;
        /// <summary>
        /// Total score needed to clear every lap of every level.
        /// </summary>
        private float CompletionScore;

        public RewardInfo() { }
        public RewardInfo(string in_name, string in_category, float[] in_levelTargets, float in_rewardBase, int[] in_levelLaps, float[] in_levelRewards, string [] in_levelValidations, bool in_repeatFinalLevel)
        {
            Name = in_name;
            Category = in_category;
            LevelTarget = in_levelTargets;
            RewardBase = in_rewardBase;
            LevelLaps = in_levelLaps;
            LevelReward = in_levelRewards;
            LevelValidation = in_levelValidations;
            RepeatFinalLevel = in_repeatFinalLevel;
            CalculateTotalScore();
        }

        /// <summary>
        /// Copies settings and progress under a new name. The arrays are shared references, so
        /// changing one reward's arrays in place also changes the other.
        /// </summary>
        public RewardInfo(string in_name, RewardInfo in_from)
        {
            Name = in_name;
            Category = in_from.Category;
            Level = in_from.Level;
            Lap = in_from.Lap;
            Score = in_from.Score;
            LevelTarget = in_from.LevelTarget;
            LevelLaps = in_from.LevelLaps;
            RewardBase = in_from.RewardBase;
            LevelReward = in_from.LevelReward;
            LevelValidation = in_from.LevelValidation;
            RepeatFinalLevel = in_from.RepeatFinalLevel;
            CalculateTotalScore();
        }

        /// <summary>
        /// Levels below Level count in full, the current level counts its cleared laps, and later
        /// levels add nothing. Example: LevelTarget {10,20}, LevelLaps {2}, Level 1, Lap 1, Score 5
        /// give CompletionScore 10*2 + 20*2 = 60 and CumulativeScore 5 + 10*2 + 20*1 = 45, so
        /// overall progress is 0.75.
        /// </summary>
        public void CalculateTotalScore()
        {
            CumulativeScore = Score;
            CompletionScore = 0;
            if (LevelTarget != null)
            {
                for (int i = 0; i < LevelTarget.Length; ++i)
                {
                    // A missing or empty LevelLaps counts as one lap per level; a short one reuses its last lap count.
                    CompletionScore += LevelTarget[i] * (LevelLaps == null || LevelLaps.Length == 0 ? 1 : LevelLaps[Mathf.Min(i, LevelLaps.Length - 1)]);
                    if (i < Level)
                    {
                        CumulativeScore += LevelTarget[i] * (LevelLaps == null || LevelLaps.Length == 0 ? 1 : LevelLaps[Mathf.Min(i, LevelLaps.Length - 1)]);
                    }
                    else if (i == Level)
                    {
                        CumulativeScore += LevelTarget[i] * Lap;
                    }
                }
            }
        }

        public int LevelCount
        {
            get { return LevelTarget != null ? LevelTarget.Length : 0; }
        }

        /// <summary>
        /// Totals for one AddScore call. Validations stays null when no level emitted one, so
        /// callers must check it.
        /// </summary>
        public struct ScoreResult
        {
            public float Rewards;
            public int LapsCleared;
            public int LevelsCleared;
            public List<string> Validations;

            public void DebugPrint()
            {
                if (Validations != null)
                {
                    for (int i = 0; i < Validations.Count; ++i)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Example: LevelTarget {10,20}, LevelLaps {2}, LevelReward {1,3} and RewardBase 2, from
        /// the start, then adding 25. This clears two laps of level 0 (Score 25 to 15 to 5) and
        /// pays 1*2 twice, for Rewards 4. It then moves to level 1 with Lap 0, and stops because 5
        /// is below 20.
        /// </summary>
        public ScoreResult AddScore(float in_score)
        {
            ScoreResult result = new ScoreResult();

            // A finished reward ignores further score and returns an empty result.
            if (Level < LevelCount)
            {
                Score += in_score;
                CumulativeScore += in_score;
                // Looping lets one large score clear several laps and levels in a single call.
                while (Level < LevelCount && Score >= LevelTarget[Level])
                {
                    Score -= LevelTarget[Level];
                    ++Lap;
                    ++result.LapsCleared;

                    if (LevelReward != null && LevelReward.Length > 0)
                    {
                        result.Rewards += LevelReward[Mathf.Min(Level, LevelReward.Length - 1)] * RewardBase;
                    }

                    if (LevelValidation != null && LevelValidation.Length > Level && LevelValidation[Level] != null)
                    {
                        if (result.Validations == null)
                        {
                            result.Validations = new List<string>();
                        }
                        result.Validations.Add(LevelValidation[Level]);
                    }

                    // A missing or empty LevelLaps ends the level after one lap.
                    if (LevelLaps == null || LevelLaps.Length == 0 || Lap >= LevelLaps[Mathf.Min(Level, LevelLaps.Length - 1)])
                    {
                        // With RepeatFinalLevel the last level never advances, so its laps restart
                        // at 0 and keep paying rewards, and CumulativeScore grows past
                        // CompletionScore.
                        if (Level < LevelCount - (RepeatFinalLevel ? 1 : 0))
                        {
                            ++Level;
                            ++result.LevelsCleared;
                            if (Level == LevelCount)
                            {
                                // On finishing the last level, the leftover carry is dropped from
                                // both Score and CumulativeScore, so the total counts only the
                                // targets actually cleared.
                                CumulativeScore -= Score;
                                Score = 0;
                            }
                        }
                        Lap = 0;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// TO_LAP clears only Score, TO_LEVEL also clears Lap, and TO_START also returns to level
        /// 0. The totals are then rebuilt from the new position.
        /// </summary>
        public void Reset(ResetType in_type)
        {
            if (in_type >= ResetType.TO_LAP) //Fall through intended
            {
                Score = 0;
            }

            if (in_type >= ResetType.TO_LEVEL) //Fall through intended
            {
                Lap = 0;
            }

            if (in_type >= ResetType.TO_START) //Fall through intended
            {
                Level = 0;
            }

            CalculateTotalScore();
        }

        public float GetOverallProgress()
        {
            // Clamped to 0..1 because a repeating final level can push CumulativeScore past
            // CompletionScore. A reward with no targets reports 0.
            return Mathf.Clamp01(CompletionScore != 0 ? CumulativeScore / CompletionScore : 0);
        }

        public float GetScoreAsOverallProgress(float in_score)
        {
            // Not clamped: a score of 15 against a CompletionScore of 60 gives 0.25, and a score
            // above the total gives more than 1.
            return CompletionScore != 0 ? in_score / CompletionScore : 0;
        }

        public float GetCumulativeScore()
        {
            return CumulativeScore;
        }

        public void DebugPrint()
        {
        }
    }

    public class ValidationInfo
    {
        public string Name;
        public string Category;
        public bool Validated;

        public ValidationInfo() { }
    }

    public class CompoundValidationInfo
    {
        public string Name;
        /// <summary>
        /// Names looked up in the validation table. The recomputed Validated and Progress are
        /// stored and saved with them.
        /// </summary>
        public string[] Validations;
        public bool Validated;
        public float Progress;

        public CompoundValidationInfo() { }
    }

    public class RewardBankData
    {
        public RewardInfo[] Rewards;
        /// <summary>
        /// Maps a source reward name to clone names. It is read only from the asset and left null
        /// when saving.
        /// </summary>
        public Dictionary<string,string[]> RewardClones;
        public ValidationInfo[] Validations;
        public CompoundValidationInfo[] CompoundValidations;
        
        public RewardBankData() { }
    }
}
