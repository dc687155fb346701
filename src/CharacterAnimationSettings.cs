/*
 * Holds designer-tuned data for character animation: randomised tolerance counts, randomised
 * timers and weighted lists of animation names, with helpers that turn each into one random draw.
 * Tolerances and timers share one scheme: a centre value, a spread around it and a Predictability
 * count of draws that are averaged, so more draws keep results nearer the centre.
 * GetRandomAnimation resolves a weighted list into one name.
 */
using UnityEngine;
using LordeRix;

[CreateAssetMenu(menuName = "Spook/CharacterAnimationSettings", fileName = "CharacterAnimationSettings.asset")]
public class CharacterAnimationSettings : ScriptableObject
{
  #region Tolerance
  [System.Serializable]
  public struct AnimationTolerance
  {
    public int Tolerance;
    [Range(0f, 30f)]
    public int Variance;
    [Range(1, 10)]
    public int Predictability;
  }
  #endregion

  #region Timers
  [System.Serializable]
  public struct AnimationTimer
  {
    public float  Timer;
    [Range(0f, 30f)]
    public float  Variance;
    [Range(1, 10)]
    public int    Predictability;
  }
  #endregion

  #region Weighted Animations
  [System.Serializable]
  public struct WeightedAnimation
  {
    public string AnimationName;
    [Tooltip("Larger weights more likely to trigger")]
    public float  Weight;
    [Tooltip("Animation to be played at the same time as this")]
    public string LinkedAnimation;
  }
  #endregion

  [Header("Animation Tolerance")]
  public AnimationTolerance SelectionTolerance;
  public AnimationTolerance ActivationTolerance;
  public AnimationTolerance SuccessTolerance;
  public AnimationTolerance FailTolerance;
  public AnimationTolerance IntroTolerance;
  public AnimationTolerance TransitionLeftTolerance;
  public AnimationTolerance TransitionRightTolerance;
  public AnimationTolerance PoseTolerance;
  public AnimationTolerance WaitTolerance;

  [Header("Animation Timers")]
  public AnimationTimer     IdleTimer;
  public AnimationTimer     AttractTimer;

  [Header("Playable Animations")]
  public WeightedAnimation[]  SelectionAnimations;
  public WeightedAnimation[]  SuccessAnimations;
  public WeightedAnimation[]  FailAnimations;
  public WeightedAnimation[]  Head_IdleAnimations;
  public WeightedAnimation[]  Body_IdleAnimations;
  public WeightedAnimation[]  AttractAnimations;
  public WeightedAnimation[]  IntroAnimations;
  public WeightedAnimation[]  TransitionLeftAnimations;
  public WeightedAnimation[]  TransitionRightAnimations;
  public WeightedAnimation[]  PoseAnimations;
  public WeightedAnimation[]  WaitAnimations;

  /// <summary>
  /// Takes Predictability draws uniformly within Variance/2 of Timer and returns their mean; e.g.
  /// Timer 10, Variance 4, Predictability 3 averages three draws from 8 to 12.
  /// </summary>
  public float CalculateRandomTimer(AnimationTimer at)
  {
    float _timer = 0;

    for (int i = 0; i < at.Predictability; ++i)
      _timer += Random.Range(at.Timer - (at.Variance / 2f), at.Timer + (at.Variance / 2f));

    _timer /= at.Predictability;

    return _timer;
  }

  /// <summary>
  /// Same averaging in integers: Variance/2 truncates and Unity's integer Random.Range excludes its
  /// upper bound, so Tolerance 10, Variance 5 draws from 8 to 11; the mean is truncated too, and a
  /// Predictability of 0 returns 1.
  /// </summary>
  public int CalculateRandomTolerance(AnimationTolerance at)
  {
    int _tolerance = 0;

    for (int i = 0; i < at.Predictability; ++i)
      _tolerance += Random.Range(at.Tolerance - (at.Variance / 2), at.Tolerance + (at.Variance / 2));

    if (at.Predictability != 0)
      _tolerance /= at.Predictability;
    else
      return 1;

    return _tolerance;
  }

  public string GetRandomAnimation(WeightedAnimation[] animations)
  {
    float weightSum = 0f;

    for (int i = 0; i < animations.Length; ++i)
      weightSum += animations[i].Weight;

    // The walk below subtracts each weight until the remainder fits; weights 1 and 3 sum to 4, so
    // a draw of 2.5 passes the first (leaving 1.5) and picks the second. An empty array yields
    // null.
    float randomVal = Random.Range(0f, weightSum);

    for (int i = 0; i < animations.Length; ++i)
    {
      if (randomVal > animations[i].Weight)
      {
        randomVal -= animations[i].Weight;
        continue;
      }
      else
      {
        return animations[i].AnimationName;
      }
    }

    return null;
  }
}
