/*
 * Applies a hair mask by recording touched segments and making them sparkle for a while.
 * UpdateInput emits a mask particle and adds one point of score each time the input moves at least
 * 0.5 from the last emission. It also records each newly touched segment once, with its touch time
 * and wetness. UpdateSparkles runs from both ActiveUpdate and InactiveUpdate, so sparkles carry on
 * after input ends. It drops segments that have dried out, emits one to three sparkles on segments
 * that were touched more than 1.4 seconds ago, and clears everything once 30 seconds pass with no
 * new segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HairMaskTool : HairTool
{
  private const float k_minMaxTimeBetweenSparkles = 0.25f;
  private const float k_maxMaxTimeBetweenSparkles = 0.8f;
  private const float k_soakingInTime = 1.4f;
  private const float k_maskTotalDuration = 30.0f;
  private const int k_maxSparklesPerEmission = 3;
  private const int k_numSegmentsForFullSparkles = 10;
  private const float k_minDistanceBetweenMaskParticles = 0.5f;

  private float m_sparkleEmissionTimer;
  private float m_timeBetweenSparkles;
  private float m_maskTotalDurationTimer;

  private Vector2 m_lastMaskParticleEmissionPos = Vector2.zero;
  private List<SegmentData> m_maskedHairSegments = new List<SegmentData>();

  private class SegmentData
  {
    public HairSegment m_hairSegment;
    public float m_addedTime;
    public float m_wetness;
  }

  private ParticleSystem m_sparkleParticle;

  /// <summary>
  /// One sparkle system is made per tool instance and stays inactive until the first segment is
  /// recorded.
  /// </summary>
  public HairMaskTool()
  {
    GameObject sparkleParticlePrefab = Resources.Load("Prefabs/Particles/Sparkle") as GameObject;
    GameObject particleInstance = GameObject.Instantiate(sparkleParticlePrefab);
    m_sparkleParticle = particleInstance.GetComponent<ParticleSystem>();
    particleInstance.SetActive(false);
  }

  public override Tool HairToolType
  {
    get { return Tool.MASK; }
  }

  public override void Activate()
  {
    m_maskedHairSegments.Clear();
    m_sparkleParticle.gameObject.SetActive(false);
    m_maskTotalDurationTimer = 0.0f;
    base.Activate();
  }

  public override void BeginInput()
  {
    PlayAudio();
    base.BeginInput();
  }

  public override void EndInput()
  {
    EndAudio();
  }

  public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
  {
    // Emitting only after moving 0.5 units limits particles and score to one per distance step and
    // not one per frame.
    if (in_inputData.Count > 0 &&
        Vector2.Distance(in_inputPosition, m_lastMaskParticleEmissionPos) >= k_minDistanceBetweenMaskParticles)
    {
      ParticleService.Emit(SalonParticleService.ParticleType.MASK, in_inputPosition, 1);
      m_lastMaskParticleEmissionPos = in_inputPosition;
      AddScore(1.0f);
    }

    for (int i = 0; i < in_inputData.Count; ++i)
    {
      HairInputData input = in_inputData[i];

      if(input.strand == null)
      {
        continue;
      }
      
      // Linear search by segment, so a segment that is touched again keeps its first touch time
      // and is not added twice.
      if (m_maskedHairSegments.Find(x =>
      {
        return x.m_hairSegment == input.segment;
      }) == null)
      {
        m_maskedHairSegments.Add(new SegmentData(){
          m_hairSegment = input.segment,
          m_addedTime = LordeRix.Time.time,
          m_wetness = input.segment.Wet
        });
        // Clearing both timers makes the next UpdateSparkles pass emit right away, though no
        // sparkle appears until a segment has soaked for 1.4 seconds.
        if (m_maskedHairSegments.Count == 1)
        {
          m_sparkleParticle.gameObject.SetActive(true);
          m_sparkleEmissionTimer = 0;
          m_timeBetweenSparkles = 0;
        }
        // Each new segment restarts the 30-second lifetime of the whole mask.
        m_maskTotalDurationTimer = 0;
      }
    }
  }

  public override void ActiveUpdate()
  {
    UpdateSparkles();
  }

    public override void InactiveUpdate()
    {
        UpdateSparkles();
    }
  /// <summary>
  /// Segments recorded with zero wetness are never dropped by the dry check until they have been
  /// wet and then dry out.
  /// </summary>
  private void UpdateSparkles()
  {
    m_maskedHairSegments.RemoveAll(x =>
    {
      // A segment that has dried out since the last check is dropped; the stored value is
      // then refreshed for the next check.
      bool hasBecameDry = x.m_hairSegment.Wet <= 0f && x.m_wetness > 0f;
      x.m_wetness = x.m_hairSegment.Wet;
      return hasBecameDry;
    });

    if (m_sparkleParticle.gameObject.activeSelf && m_maskedHairSegments.Count > 0)
    {
      float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
      m_sparkleEmissionTimer += deltaTime;
      m_maskTotalDurationTimer += deltaTime;
      if (m_sparkleEmissionTimer >= m_timeBetweenSparkles)
      {
        int sparkleCount = UnityEngine.Random.Range(1, k_maxSparklesPerEmission+1);
        for (int i = 0; i < sparkleCount; ++i)
        {
          // Searches from a random start and wraps with modulo, taking the first soaked segment;
          // if none has soaked yet, this sparkle is skipped.
          int start = UnityEngine.Random.Range(0, m_maskedHairSegments.Count);
          for (int j = start; j < start + m_maskedHairSegments.Count; ++j)
          {
            SegmentData segmentData = m_maskedHairSegments[j % m_maskedHairSegments.Count];
            if(LordeRix.Time.time - segmentData.m_addedTime > k_soakingInTime)
            {
              m_sparkleParticle.transform.position = segmentData.m_hairSegment.Pos;
              m_sparkleParticle.Emit(1);
              break;
            }
          }
        }

        m_sparkleEmissionTimer = 0;
        // The upper bound shrinks from 0.8 toward 0.25 as segments reach 10, since Lerp clamps its
        // fraction. With 5 segments and a start lifetime of 0.2, the next gap falls in Range(0.25,
        // 0.525).
        m_timeBetweenSparkles = UnityEngine.Random.Range(Mathf.Max(k_minMaxTimeBetweenSparkles, m_sparkleParticle.startLifetime),
                                                         Mathf.Lerp(k_maxMaxTimeBetweenSparkles, k_minMaxTimeBetweenSparkles, (float)m_maskedHairSegments.Count / k_numSegmentsForFullSparkles));
      }


      // This timer only advances while sparkles are active and segments remain, so the 30 seconds
      // count sparkle time only.
      if(m_maskTotalDurationTimer >= k_maskTotalDuration)
      {
        m_maskedHairSegments.Clear();
        m_sparkleParticle.gameObject.SetActive(false);
      }
    }
  }

  public override string GetRewardName()
  {
    return "HairTool_Mask";
  }

  public override Vector3 GetRewardSource()
  {
    return m_lastMaskParticleEmissionPos;
  }
}
