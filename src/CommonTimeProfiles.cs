/*
 * Preset TimeScaleService profiles, built once as static readonly fields. Each pairs an integer
 * argument with a three-slot scale array: normal keeps all slots at 1, slow motion sets the third
 * slot to 0.1, time stop sets it to 0, and paused zeroes the second and third slots.
 */
using UnityEngine;
using LordeRix;

public static class CommonTimeProfiles
{
  private const float k_normalTimeScale = 1f;
  private const float k_stoppedTimeScale = 0f;
  private const float k_slowTimeScale = 0.1f;
  public static readonly TimeScaleService.TimeProfile k_NormalTimeProfile = new TimeScaleService.TimeProfile(10, new float[] { k_normalTimeScale, k_normalTimeScale, k_normalTimeScale }, false);
  public static readonly TimeScaleService.TimeProfile k_SlowMotionTimeProfile = new TimeScaleService.TimeProfile(5, new float[] { k_normalTimeScale, k_normalTimeScale, k_slowTimeScale }, false);
  public static readonly TimeScaleService.TimeProfile k_TimeStopTimeProfile = new TimeScaleService.TimeProfile(5, new float[] { k_normalTimeScale, k_normalTimeScale, k_stoppedTimeScale }, false);
  public static readonly TimeScaleService.TimeProfile k_GamePausedTimeProfile = new TimeScaleService.TimeProfile(1, new float[] { k_normalTimeScale, k_stoppedTimeScale, k_stoppedTimeScale }, false);
}
