/*
 * Sends gameplay analytics through the PSDK analytics service and attaches a shared set of
 * player-progress parameters, built by CreateParamsPackage, to every event. Core-loop progress is
 * reported as numbered steps. Each step name is recorded in m_currentLoopSteps so it is reported
 * only once until ResetLoop clears the list, and that list is saved to PlayerPrefs on pause and
 * restored in OnCompleteInitialisation. ServiceUpdate times how long each scene stays active,
 * split events hold their parameters between StartSplitEvent and EndSplitEvent, and a nested
 * listener turns tutorial callbacks into events. OnCompleteInitialisation must run before any
 * logging, because every event reads m_game.
 */
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnalyticsService : LordeRix.Service
{
    /// <summary>
    /// Source of play time, customers served and the active customer for every event; it is set
    /// only in OnCompleteInitialisation.
    /// </summary>
    private GameService m_game;

    private string m_currentSceneName;

    /// <summary>
    /// The -1 value means no scene has been seen yet, so the first ServiceUpdate starts a scene
    /// timer without ending one.
    /// </summary>
    private int m_currentSceneIndex = -1;

    /// <summary>
    /// Parameter lists stored by StartSplitEvent and keyed by event name until EndSplitEvent sends
    /// and removes them.
    /// </summary>
    private Dictionary<string, object[]> m_splitEventData = new Dictionary<string, object[]>();

    /// <summary>
    /// Names of loop steps already reported. Activity steps carry a suffix such as
    /// enter_required_activity_2, so each requested activity is tracked separately.
    /// </summary>
    private List<string> m_currentLoopSteps = new List<string>();

    /// <summary>
    /// The numeric value of each member indexes k_loopStepNames and seeds CalculateLoopStepNumber,
    /// so the order of members must stay in step with that array.
    /// </summary>
    public enum LoopSteps
    {
        CHAR_SELECT,
        ENTER_REQ_ACT,
        COMPLETED_REQ_ACT,
        ENTER_EVENT,
        TAKE_PHOTO,
        CHOOSE_PHOTO,
        COMPLETED_EVENT,
        COMPLETED_LOOP
    };

    private static readonly string[] k_loopStepNames = { "character_selection", "enter_required_activity", "completed_required_activity", "enter_event", "take_photo", "choose_photo", "completed_event", "completed_loop" };

    public override void OnCompleteInitialisation()
    {
        m_game = LordeRix.GlobalDirector.Service<GameService>();

        // Rebuilds the reported-step list from the comma-joined string that OnApplicationPause
        // wrote, so steps reported before a restart are not sent again.
        if (PlayerPrefs.HasKey("MetricsLoopActs"))
        {
            string steps = PlayerPrefs.GetString("MetricsLoopActs");
            if (!string.IsNullOrEmpty(steps))
            {
                var split = steps.Split(',');
                m_currentLoopSteps = new List<string>(split);
            }
        }

        // Tutorial start and completion events reach LogEvent through the nested listener.
        TutorialBank.GetInstance().AddListener(new TutorialListener(this));
    }
    
    /// <summary>
    /// The params are read as alternating key and value pairs, which are merged over the shared
    /// progress fields.
    /// </summary>
    public void LogEvent(string eventName, params object[] paramsList)
    {
        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService != null)
        {
            IDictionary<string, object> parameters = CreateParamsPackage(paramsList);
            analyticsService.LogEvent(1L, eventName, parameters, false);
        }
    }

    /// <summary>
    /// Gives each step a position in a loop whose length grows with the activity count. Every
    /// activity takes two slots (enter and complete), and later steps shift by 2 for each extra
    /// activity. With 3 activities, CHAR_SELECT is 1, ENTER_REQ_ACT at index 2 is 1+1+4 = 6,
    /// COMPLETED_REQ_ACT at index 2 is 7, ENTER_EVENT is 3+1+4 = 8, and COMPLETED_LOOP is 12.
    /// </summary>
    private int CalculateLoopStepNumber(int numRequiredActivities, LoopSteps step, int activityIndex)
    {
        if (step < LoopSteps.ENTER_REQ_ACT)
        {
            return (int)step + 1;
        }
        else if (step == LoopSteps.ENTER_REQ_ACT || step == LoopSteps.COMPLETED_REQ_ACT)
        {
            return (int)step + 1 + activityIndex * 2;
        }
        
        return (int)step + 1 + (numRequiredActivities - 1) * 2;
    }

    /// <summary>
    /// When ignoreOnSubsequentLoops is true, the step is sent only while no customer has yet been
    /// served.
    /// </summary>
    public void LogLoopStepEvent(LoopSteps step, bool ignoreOnSubsequentLoops = false)
    {
        // The first loop is reported under a separate event name ending in _1st.
        bool isFirstLoop = m_game.GetGame().CustomersServed == 0;
        if (!isFirstLoop && ignoreOnSubsequentLoops)
        {
            return;
        }

        if (m_currentLoopSteps.Contains(k_loopStepNames[(int)step]))
        {
            //Skip reporting this step as it has already been reported!
            return;
        }

        // The step is marked before the analytics service is checked, so it counts as reported
        // even when no service is available.
        m_currentLoopSteps.Add(k_loopStepNames[(int)step]);

        var numRequiredActivities = m_game.GetGame().GetActiveCustomer().GetTotalNumRequests();
        string eventName;
        if (isFirstLoop)
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities_1st", numRequiredActivities);
        }
        else
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities", numRequiredActivities);
        }

        // Index 0 is passed, so an activity step sent through this method is numbered as the first
        // activity.
        int stepNumber = CalculateLoopStepNumber(numRequiredActivities, step, 0);

        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService == null)
        {
            return;
        }

        IDictionary<string, object> parameters = CreateParamsPackage("Loop_Step", stepNumber.ToString() + "_" + k_loopStepNames[(int)step]);

        analyticsService.LogEvent(1L, eventName, parameters, false);
    }


    /// <summary>
    /// Reports entering a requested activity twice: once as a numbered progression step and once as
    /// a details event naming the activity.
    /// </summary>
    public void LogLoopStepActivityEnteredEvent(Game.ActivityType activity)
    {
        // A negative index is treated as not requested by the active customer, and nothing is
        // logged.
        var activityIndex = m_game.GetGame().GetActiveCustomer().GetRequestedActivityIndex(activity);
        if (activityIndex < 0)
        {
            return;
        }

        // The index is 1-based in the name; activity index 1 gives enter_required_activity_2.
        var stepName = string.Format("{0}_{1}", k_loopStepNames[(int)LoopSteps.ENTER_REQ_ACT], activityIndex + 1);
        if (m_currentLoopSteps.Contains(stepName))
        {
            return;
        }

        m_currentLoopSteps.Add(stepName);

        bool isFirstLoop = m_game.GetGame().CustomersServed == 0;
        var numRequiredActivities = m_game.GetGame().GetActiveCustomer().GetTotalNumRequests();
        string eventName;
        if (isFirstLoop)
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities_1st", numRequiredActivities);
        }
        else
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities", numRequiredActivities);
        }

        int stepNumber = CalculateLoopStepNumber(numRequiredActivities, LoopSteps.ENTER_REQ_ACT, activityIndex);

        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService == null)
        {
            return;
        }

        IDictionary<string, object> parameters = CreateParamsPackage("Loop_Step", stepNumber.ToString() + "_" + stepName);

        analyticsService.LogEvent(1L, eventName, parameters, false);

        // Detail key example: the second activity gives Enter_Required_Scene_2, with the activity
        // type name as its value.
        parameters = CreateParamsPackage("Enter_Required_Scene_" + (activityIndex + 1), activity.ToString());

        analyticsService.LogEvent(1L, string.Format("CoreLoop_Entered_Activity_Details_{0}_Activities", numRequiredActivities), parameters, false);
    }

    /// <summary>
    /// Mirrors LogLoopStepActivityEnteredEvent, using the completion step and the completion detail
    /// event.
    /// </summary>
    public void LogLoopStepActivityCompletedEvent(Game.ActivityType activity)
    {
        var activityIndex = m_game.GetGame().GetActiveCustomer().GetRequestedActivityIndex(activity);
        if (activityIndex < 0)
        {
            return;
        }

        var stepName = string.Format("{0}_{1}", k_loopStepNames[(int)LoopSteps.COMPLETED_REQ_ACT], activityIndex + 1);
        if (m_currentLoopSteps.Contains(stepName))
        {
            return;
        }

        m_currentLoopSteps.Add(stepName);

        bool isFirstLoop = m_game.GetGame().CustomersServed == 0;
        var numRequiredActivities = m_game.GetGame().GetActiveCustomer().GetTotalNumRequests();
        string eventName;
        if (isFirstLoop)
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities_1st", numRequiredActivities);
        }
        else
        {
            eventName = string.Format("CoreLoop_Progression_{0}_Activities", numRequiredActivities);
        }

        int stepNumber = CalculateLoopStepNumber(numRequiredActivities, LoopSteps.COMPLETED_REQ_ACT, activityIndex);

        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService == null)
        {
            return;
        }

        IDictionary<string, object> parameters = CreateParamsPackage("Loop_Step", stepNumber.ToString() + "_" + stepName);

        analyticsService.LogEvent(1L, eventName, parameters, false);

        parameters = CreateParamsPackage("Complete_Required_Scene_" + (activityIndex + 1), activity.ToString());

        analyticsService.LogEvent(1L, string.Format("CoreLoop_Completed_Activity_Details_{0}_Activities", numRequiredActivities), parameters, false);
    }

    /// <summary>
    /// Lets every loop step be reported again; the cleared list reaches PlayerPrefs as a deleted
    /// key on the next pause.
    /// </summary>
    public void ResetLoop()
    {
        m_currentLoopSteps.Clear();
    }

    /// <summary>
    /// This is the only LogEvent call here that passes true as the last argument, and it sends no
    /// parameters. EndTimedEvent closes the event by the same name through EndLogEvent.
    /// </summary>
    public void StartTimedEvent(string eventName)
    {
        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService != null)
        {
            analyticsService.LogEvent(1L, eventName, null, true);
        }
    }
    public void EndTimedEvent(string eventName, params object[] paramsList)
    {
        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService != null)
        {
            IDictionary<string, object> parameters = CreateParamsPackage(paramsList);
            analyticsService.EndLogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Only stores the parameters and sends nothing; a second start with the same name replaces the
    /// earlier list.
    /// </summary>
    public void StartSplitEvent(string eventName, params object[] paramsList)
    {
        LordeRix.DictionaryUtils.AddOrUpdate<string, object[]>(m_splitEventData, eventName, paramsList);
    }

    public void EndSplitEvent(string eventName)
    {
        // An event with no stored start is still sent, with only the shared parameters. The entry
        // is removed whether or not a service exists.
        IDictionary<string, object> parameters = CreateParamsPackage(LordeRix.DictionaryUtils.GetValueOrDefault<string, object[]>(m_splitEventData, eventName, new string[0]));
        m_splitEventData.Remove(eventName);

        IPsdkAnalytics analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService != null)
        {
            analyticsService.LogEvent(1L, eventName, parameters, false);
        }
    }

    /// <summary>
    /// Builds the shared fields, then appends the caller's key/value pairs. The caller's list must
    /// have an even length, and its keys must not repeat the five shared keys, because
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    private IDictionary<string, object> CreateParamsPackage(params object[] specificParams)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>(specificParams.Length + 5);

        int totalPlayTimeMins = m_game.GetTotalPlayTimeMins();

        // Minutes are sent exactly up to 300, and anything above collapses into one 300+ bucket.
        string timeRange = totalPlayTimeMins <= 300 ? totalPlayTimeMins.ToString() : "300+";
        parameters.Add("Player_cumulative_game_time", timeRange);

        // When no customer is active the count is 0, so GetActiveCustomer is not called.
        parameters.Add("Scenes_comp", m_game.GetGame().ActiveCustomer == Characters.NONE ? 0 : m_game.GetGame().GetActiveCustomer().GetNumActivitiesValidated());

        ActivityValidationService validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
        string percentageFormatted;
        if (validationService != null)
        {
            float value = validationService.GetActualAmountFloat();
            value = value * 100f;
            // The fraction is bucketed to the nearest 25 percent. For example, 0.6 becomes 60,
            // 60/25 = 2.4 rounds to 2, and the value becomes 50, sent as SceneName_50%.
            int valueRounded = Mathf.RoundToInt(value / 25) * 25;
            percentageFormatted = SceneManager.GetActiveScene().name + "_" + valueRounded.ToString() + "%";
        }
        else
        {
            percentageFormatted = "N/A";
        }

        parameters.Add("Scenes_current_percent", percentageFormatted);
        parameters.Add("Shares_comp", m_game.GetGame().CustomersServed);

        parameters.Add("Unlock_count", EventRewardMetadata.GetInstance().GetTotalNumberOfRewardsGiven());

        // Even positions are keys and odd positions are their values.
        for(int i = 0; i < specificParams.Length; i += 2)
        {
            parameters.Add(specificParams[i] as string, specificParams[i + 1]);
        }

        return parameters;
    }

    /// <summary>
    /// Scene changes are detected by build index. The previous scene's duration event is closed and
    /// a new one is opened under the new scene's name.
    /// </summary>
    public override void ServiceUpdate()
    {
        var activeScene = SceneManager.GetActiveScene();

        if (m_currentSceneIndex != activeScene.buildIndex)
        {
            if (m_currentSceneIndex >= 0)
            {
                EndTimedEvent(m_currentSceneName + "_scene_duration");
            }

            StartTimedEvent(activeScene.name + "_scene_duration");

            m_currentSceneName = activeScene.name;
            m_currentSceneIndex = activeScene.buildIndex;
        }
    }

    public override void OnApplicationPause()
    {
        // A non-empty list is written and an empty one clears the key. Save flushes all PlayerPrefs either way.
        if (m_currentLoopSteps.Count > 0)
        {
            // Steps are joined with commas, which is the separator OnCompleteInitialisation splits
            // on.
            string appendedSteps = string.Join(",", m_currentLoopSteps.ToArray());
            PlayerPrefs.SetString("MetricsLoopActs", appendedSteps);
        }
        else
        {
            PlayerPrefs.DeleteKey("MetricsLoopActs");
        }

        PlayerPrefs.Save();
    }

    // Inner classes
    class TutorialListener : TutorialBank.Listener
    {
        /// <summary>
        /// The owning service that the tutorial callbacks forward events to.
        /// </summary>
        private AnalyticsService m_analytics;

        public TutorialListener(AnalyticsService analytics)
        {
            m_analytics = analytics;
        }

        public void OnTutorialStarted(Tutorial tutorial)
        {
            // A start is logged only for a tutorial that has not started before, so a resumed
            // tutorial is not counted twice.
            if (tutorial.HasPreviouslyStarted == false)
            {
                m_analytics.LogEvent("Tutorials", "tutorial_started", tutorial.Name);
            }
        }

        public void OnTutorialCancelled(Tutorial tutorial) { }

        public void OnTutorialPostponed(Tutorial tutorial) { }

        /// <summary>
        /// Completion is logged every time it is called, with no check for earlier completion.
        /// </summary>
        public void OnTutorialCompleted(Tutorial tutorial)
        {
            m_analytics.LogEvent("Tutorials", "tutorial_completed", tutorial.Name);
        }

        public void OnTutorialAbandoned(Tutorial tutorial) { }
    }
}
