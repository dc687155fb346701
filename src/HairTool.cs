/*
 * Base class for hair tools, giving the Tool enum, a mapping from tool to category and shared
 * helpers that subclasses call from their input overrides. InputRange tracks, per hair root, the
 * span and travel of input lengths across update windows. The base Activate, BeginInput and
 * Deactivate form an analytics session: Activate decides whether to track, the first BeginInput
 * starts a timed event, and Deactivate ends it. Overrides must call the base methods to keep this
 * working. PlayAudio and EndAudio share a sound instance id, and AddScore reports score under the
 * subclass's reward name and source.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class HairTool
{
  public enum Tool
  {
    NONE = -1,
    SHOWER,
    SHAMPOO,
    MASK,
    DRYER,
    BRUSH,
    SCISSORS_FLAT,
    SCISSORS_ANGLED,
    GROW,
    SHAVER_BUZZ,
    SHAVER_BALD,
    MOUSSE,
    STRAIGHTENER,
    CURLER,
    TOASTER,
    BRAID,
    PONYTAIL,
    ELECTRIFY,
    COLOR_SMALL,
    COLOR_LARGE,
    ACCESSORY,
    BACKGROUND,
    WAVY,
  }

  /// <summary>
  /// Every numeric field uses −1 to mean unset, so Reset returns the range to a state with no
  /// input.
  /// </summary>
  public class InputRange
  {
    public bool touched = false;

    public float min = -1;
    public float max = -1;
    public float last = -1;
    public float travel = -1;

    public float prevMin = -1;
    public float prevMax = -1;
    public float validatedLast = -1;

    /// <summary>
    /// Widens the current window with the last validated value; min 3, max 5 and validatedLast 2
    /// give ContinuousMin 2 and ContinuousMax 5.
    /// </summary>
    public float ContinuousMin
    {
      get { return (validatedLast == -1) ? min : Mathf.Min(min, validatedLast); }
    }

    public float ContinuousMax
    {
      get { return (validatedLast == -1) ? max : Mathf.Max(max, validatedLast); }
    }

    public bool HasValue
    {
      get { return min != -1; }
    }

    public bool HasChanged(float in_threshold)
    {
      // && binds before ||, so this is true on the first window that gets a value after none
      // before it, or once travel reaches the threshold.
      return min != -1 && prevMin == -1 || travel >= in_threshold;
    }

    public void Reset()
    {
      min = -1;
      max = -1;
      last = -1;
      travel = -1;
      prevMin = -1;
      prevMax = -1;
      validatedLast = -1;
      touched = false;
    }

    /// <summary>
    /// Starts a new window while keeping last and validatedLast, so travel continues from the
    /// previous window's final value.
    /// </summary>
    public void Next()
    {
      prevMin = min;
      prevMax = max;
      min = -1;
      max = -1;
      travel = 0;
      touched = false;
    }

    public void Validate()
    {
      validatedLast = last;
    }

    /// <summary>
    /// Travel adds the absolute step from the previous value; after Next, with last 4, an input of
    /// 6 makes travel 2. The first value after Reset adds no travel.
    /// </summary>
    public void AddInput(float in_input)
    {
      if (min == -1 || min > in_input)
      {
        min = in_input;
      }
      if (max == -1 || max < in_input)
      {
        max = in_input;
      }
      if (last != -1)
      {
        travel += Mathf.Abs(in_input - last);
      }
      last = in_input;

      touched = true;
    }
  }

  public enum ToolCategory
  {
    NONE = -1,
    ACCESSORIES,
    WASH,
    CUT,
    DESIGN,
    COLOUR,
    STYLE,
  }
  /// <summary>
  /// Every named tool maps to a category; only NONE, or a value outside the enum, falls through to
  /// NONE.
  /// </summary>
  public static ToolCategory GetCategoryForTool(Tool tool)
  {
    switch(tool)
    {
      case Tool.SHOWER:
      case Tool.SHAMPOO:
      case Tool.MASK:
      case Tool.DRYER:
        return ToolCategory.WASH;
      case Tool.COLOR_SMALL:
      case Tool.COLOR_LARGE:
        return ToolCategory.COLOUR;
      case Tool.BRUSH:
      case Tool.SCISSORS_FLAT:
      case Tool.SCISSORS_ANGLED:
      case Tool.GROW:
      case Tool.SHAVER_BUZZ:
      case Tool.SHAVER_BALD:
        return ToolCategory.CUT;
      case Tool.ACCESSORY:
      case Tool.BACKGROUND:
        return ToolCategory.ACCESSORIES;
      case Tool.MOUSSE:
      case Tool.BRAID:
      case Tool.PONYTAIL:
      case Tool.ELECTRIFY:
        return ToolCategory.DESIGN;
      case Tool.STRAIGHTENER:
      case Tool.CURLER:
      case Tool.TOASTER:
      case Tool.WAVY:
        return ToolCategory.STYLE;
    }

    return ToolCategory.NONE;
  }

  /// <summary>
  /// For example Tool.DRYER gives "TOOL_DRYER", which is the key looked up in LockBank for
  /// analytics.
  /// </summary>
  public static string GetLockNameForTool(Tool tool)
  {
    return "TOOL_" + tool.ToString();
  }

  public abstract Tool HairToolType { get; }

  protected Dictionary<HairRoot, InputRange> m_inputRanges = new Dictionary<HairRoot, InputRange>();
  private SalonParticleService m_particleService;

  protected LordeRix.AudioService.AudioPlayMode m_soundPlayMode;
  protected int m_soundInstanceID = int.MinValue;
  private bool m_startTrackingUsageForMetrics;
  private bool m_trackingUsageForMetrics;

  /// <summary>
  /// Looked up on first use and then cached for the life of the tool.
  /// </summary>
  protected SalonParticleService ParticleService
  {
    get
    {
      if(m_particleService == null)
      {
        m_particleService = LordeRix.LocalDirector.GetInstance().GetService<SalonParticleService>();
      }

      return m_particleService;
    }
  }

  public virtual float InputWidthRadius
  {
    get { return 0; }
  }

  public virtual float InputEndRadius
  {
    get { return 0; }
  }

  public virtual bool CanInteractWithStrandType(HairStrand.StrandType in_type)
  {
    return true;
  }

  public virtual void Activate()
  {
    //The first ever usage session might be tracked by tutorials, so let's use that.
    m_startTrackingUsageForMetrics = ShouldTrackDefaultUsageForMetrics();
  }

  /// <summary>
  /// Logs only if BeginInput actually started tracking during this activation.
  /// </summary>
  public virtual void Deactivate()
  {
    if(m_trackingUsageForMetrics)
    {
      m_trackingUsageForMetrics = false;
      AnalyticsService analyticsService = LordeRix.GlobalDirector.Service<AnalyticsService>();
      analyticsService.EndTimedEvent(HairToolType + "_tool_duration");
      LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(GetLockNameForTool( HairToolType ));
      LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;
      analyticsService.LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Tool_Completed",
                                LockBank.GetLockTypeMetricsFormat(lockType),
                                HairToolType.ToString());
    }
  }

  public virtual void BeginInput()
  {
    if(m_startTrackingUsageForMetrics)
    {
      //Only begin tracking inputs if the first input of this session comes from a non-tutorial focused player.
      m_startTrackingUsageForMetrics = false;
      m_trackingUsageForMetrics = true;
      AnalyticsService analyticsService = LordeRix.GlobalDirector.Service<AnalyticsService>();
      // This event name, for example "DRYER_tool_duration", must match the one ended in
      // Deactivate.
      analyticsService.StartTimedEvent(HairToolType + "_tool_duration");
      LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(GetLockNameForTool( HairToolType ));
	    LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;
      analyticsService.LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Tool_Start",
                                LockBank.GetLockTypeMetricsFormat(lockType),
                                HairToolType.ToString());
    }
  }

  public virtual void EndInput()
  {
    EndAudio();
  }

  public virtual void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
  {
  }

  public virtual void InactiveUpdate()
  {
  }

  public virtual void ActiveUpdate()
  {
  }

  protected void ClearInputRanges()
  {
    m_inputRanges.Clear();
  }

  protected void NextInputRanges()
  {
    foreach (var inputRange in m_inputRanges)
    {
      inputRange.Value.Next();
    }
  }

  /// <summary>
  /// Creates an InputRange the first time a root is seen, then adds the input's length to that
  /// root's range.
  /// </summary>
  protected void AddInputRanges(List<HairInputData> in_input)
  {
    for (int i = 0; i < in_input.Count; ++i)
    {
      InputRange inputRange;
      if (!m_inputRanges.TryGetValue(in_input[i].root, out inputRange))
      {
        inputRange = new InputRange();
        m_inputRanges.Add(in_input[i].root, inputRange);
      }
      inputRange.AddInput(in_input[i].length);
    }
  }

  protected void AddScore(float in_score)
  {
    var validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
    validationService.AddScoreToSubTask(in_score, GetRewardName(), GetRewardSource());
  }

  /// <summary>
  /// Sound names follow the tool, such as "SFX_Tool_Use_DRYER"; with no clip data nothing plays and
  /// the stored id stays unchanged.
  /// </summary>
  protected void PlayAudio()
  {
    string soundName = "SFX_Tool_Use_" + HairToolType.ToString();
    var audioService = LordeRix.GlobalDirector.Service<LordeRix.AudioService>();
    LordeRix.AudioClipData clipData = audioService.GetAudioClipData(soundName);
    if(clipData != null)
    {
      m_soundPlayMode = clipData.m_playMode;
      m_soundInstanceID = audioService.Play2DSound(soundName);
    }
  }

  /// <summary>
  /// Only looping sounds that are still playing are stopped, so one-shot sounds play to the end;
  /// the id is always reset to the int.MinValue sentinel.
  /// </summary>
  protected void EndAudio()
  {
    var audioService = LordeRix.GlobalDirector.Service<LordeRix.AudioService>();
    if (m_soundInstanceID != int.MinValue && audioService.IsSoundPlaying(m_soundInstanceID) &&
        m_soundPlayMode == LordeRix.AudioService.AudioPlayMode.LOOPING)
    {
      audioService.StopSound(m_soundInstanceID);
    }

    m_soundInstanceID = int.MinValue;
  }

  public virtual string GetRewardName()
  {
    return string.Empty;
  }

  public virtual string GetValidationName()
  {
    return string.Empty;
  }

  public virtual Vector3 GetRewardSource()
  {
    return Vector3.zero;
  }

    /// <summary>
    /// Subclasses can return false so that Activate never starts an analytics session.
    /// </summary>
    public virtual bool ShouldTrackDefaultUsageForMetrics()
    {
        return true;
    }
}
