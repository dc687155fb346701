/*
 * Turns scores into progress toward the reward named by RewardKey in the RewardBank, and shows
 * that progress as sparkle objects flying from a source point to the validate button.
 * OnCompleteInitialisation must run first, and SetRewardKey and SetValidateButtonPosition should
 * be called before any progress is added. Each sparkle receives a share of the progress and calls
 * back into this service when it starts to dissolve. That callback raises a pulse flag that the UI
 * reads and clears through PollAndClearProgressPulse.
 */
using UnityEngine;

public class ActivityValidationService : QDTService
{
    private const string k_sparklePrefab = "Prefabs/Particles/ProgressSparkle";
    private const float k_maxProgressPulse = 0.3f;

    private RewardBank m_rewardBank;
    private Vector3 m_validateButtonPosition;
    
    private GameObject m_sparklePrefab;

    public string RewardKey { get; private set; }
    /// <summary>
    /// Set by any dissolving sparkle and cleared only by PollAndClearProgressPulse.
    /// </summary>
    public bool ProgressPulse { get; private set; }

    public override void OnCompleteInitialisation()
    {
        m_rewardBank = RewardBank.GetInstance();
        m_sparklePrefab = Resources.Load(k_sparklePrefab) as GameObject;
    }

    public void SetRewardKey(string in_key)
    {
        RewardKey = in_key;
    }

    public void SetValidateButtonPosition(Vector3 in_pos)
    {
        m_validateButtonPosition = in_pos;
    }

    public void AddScoreToSubTask(float in_score, string in_subTask, Vector3 in_ceremonySource)
    {
        RewardBank.RewardInfo.ScoreResult result = m_rewardBank.AddScore(in_subTask, in_score);
        // Only a score that yields rewards shows a ceremony, and at least one sparkle is spawned
        // even when no laps were cleared.
        if (result.Rewards > 0f)
        {
            AddProgress(result.Rewards, Mathf.Max(result.LapsCleared, 1), in_ceremonySource);
        }
    }

    public void AddProgress(float in_amount, int in_sparkleCount, Vector3 in_ceremonySource)
    {
        m_rewardBank.AddScore(RewardKey, in_amount);
        // Progress is read after the amount has been added, so 1 - progress is what remains after
        // this addition.
        float progress = m_rewardBank.GetRewardOverallProgress(RewardKey);
        // The sparkle total is capped at that remainder: with progress 0.9 and an amount worth
        // 0.3, distribution is min(0.3, 0.1) = 0.1, and two sparkles each carry 0.05.
        float distribution = Mathf.Min(m_rewardBank.GetScoreAsOverallProgress(RewardKey, in_amount), 1f-progress);
        float splitResult = distribution / in_sparkleCount;
        for (int i = 0; i < in_sparkleCount; i++)
        {
            GameObject sparkleObject = GameObject.Instantiate(m_sparklePrefab, in_ceremonySource, Quaternion.identity);
            ProgressSparkleMono sparkle = sparkleObject.GetComponent<ProgressSparkleMono>();
            sparkle.Init(splitResult, in_ceremonySource, m_validateButtonPosition, this);
            // Each sparkle is registered as a transaction with the base service.
            AddTransaction(sparkle);
        }
    }

    public void OnProgressSparkleStartsDissolve(ProgressSparkleMono in_sparkle)
    {
        ProgressPulse = true;
    }

    public bool PollAndClearProgressPulse()
    {
        // Reading and clearing in one call means several sparkles dissolving between polls still
        // produce one pulse.
        bool pulse = ProgressPulse;
        ProgressPulse = false;
        return pulse;
    }

    public override int GetActualAmount()
    {
        // The fractional progress is truncated, so 0.75 reads as 0.
        return (int)m_rewardBank.GetRewardOverallProgress(RewardKey);
    }

    public override float GetActualAmountFloat()
    {
        return m_rewardBank.GetRewardOverallProgress(RewardKey);
    }
}
