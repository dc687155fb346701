/*
 * Drives a hair dryer tool that blows wind over the hair, dries it and knocks attached hair
 * accessories loose. Activate gathers every strand from the hair service roots and every hair
 * attachment still attached to the active customer's avatar, and aims the dryer particles at the
 * mean root position. BeginInput stiffens the gathered strands and turns off their angular
 * constraints, and EndInput sets them back to Free. While input is held, UpdateInput sets a
 * jittered wind velocity on the segments, lowers their wetness, and after one second flings the
 * attachments away. Deactivate empties both lists, so Activate must run again before the next use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DryerTool : HairTool
{

  private const float k_blowSpeed = 50.0f;
  private const float k_waveMaxVariance = 0.5f;
  private const float k_waveVariancePeriod = 0.6f;
  private const float k_attachmentTime = 1.0f;
  private const float k_attachmentForce = 40.0f;

  private float m_time;
  private Vector3 m_dryerTarget;
  private Vector3 m_rewardSource;

  /// <summary>
  /// Fixed point in input space that the wind is measured against; the distance from it picks the
  /// wind mode in UpdateInput.
  /// </summary>
  private readonly Vector2 k_headPos = new Vector2(0.0f, 2.1f);

  private List<HairStrand> m_strands = new List<HairStrand>();
  private List<Attachment> m_attachments = new List<Attachment>();

  public override Vector3 GetRewardSource()
  {
    return m_rewardSource;
  }

  public override Tool HairToolType
  {
    get { return Tool.DRYER; }
  }

  public override void Activate()
  {
    HairService hairService = LordeRix.LocalDirector.GetInstance().GetService<HairService>();
    CharacterAvatarService characterService = LordeRix.LocalDirector.GetInstance().GetService<CharacterAvatarService>();
    CharacterAvatar characterAvatar = characterService.TryGetAvatar(LordeRix.GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetCharacter());
    List<Attachment> attachments = characterAvatar.Attachments.Attachments;
    m_rewardSource = characterAvatar.Hair.transform.position;
    List<HairRoot> roots = hairService.HairRoots;
    // Capacity only grows here; Max keeps a larger capacity left from an earlier activation.
    m_strands.Capacity = Mathf.Max(m_strands.Capacity, roots.Count);
    for (int i = 0; i < roots.Count; i++)
    {
      if (roots[i].Strand != null)
      {
        m_strands.Add(roots[i].Strand);
      }
    }
    m_attachments.Capacity = Mathf.Max(m_attachments.Capacity, attachments.Count);
    for (int i = 0; i < attachments.Count; i++)
    {
      if ((attachments[i] is HairAttachment) && attachments[i].State == Attachment.AttachmentState.ATTACHED)
      {
        m_attachments.Add(attachments[i]);
      }
    }
    // The target averages the positions of all roots, including roots without a strand; with zero
    // roots the head position is used instead, which avoids dividing by zero.
    m_dryerTarget = Vector3.zero;
    int count = 0;
    for (; count < roots.Count; count++)
    {
      m_dryerTarget += roots[count].transform.position;
    }

    if (count > 0)
    {
      m_dryerTarget /= count;
    }
    else
    {
      m_dryerTarget = hairService.Head.position;
    }

    base.Activate();
  }

  public override void Deactivate()
  {
    m_strands.Clear();
    m_attachments.Clear();
    base.Deactivate();
  }

  public override void BeginInput()
  {
    // Timer restarts on each press; it sets the wave phase and the one-second attachment delay.
    m_time = 0;
    for (int i = 0; i < m_strands.Count; i++)
    {
      m_strands[i].SetHairState(HairSegment.HairState.Stiff);
      m_strands[i].DisableAngularConstraints = true;
      // Force strand to render on top
      m_strands[i].Root.Head.MoveStrandToActiveSorting(m_strands[i].Root);
    }
    PlayAudio();
    base.BeginInput();
  }

  public override void EndInput()
  {
    for (int i = 0; i < m_strands.Count; i++)
    {
      m_strands[i].SetHairState(HairSegment.HairState.Free);
      m_strands[i].DisableAngularConstraints = false;
    }

    HairHead head = UnityEngine.Object.FindObjectOfType<HairHead>();
    if (head)
    {
      // Move active TIP strands back to inactive Tip drawing array
      head.SignalMergeActiveSorting();
    }

    ParticleService.Stop(SalonParticleService.ParticleType.DRYER);
    EndAudio();
  }

  public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
  {
    Vector2 pos = in_inputPosition;
    Vector2 normal = k_headPos - pos;
    float distSq = normal.sqrMagnitude;

    float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
    m_time += deltaTime;

    AddScore(deltaTime);

    // Wave offset in [-0.5, 0.5]; for example m_time = 0.25 gives sin(2π·0.25) · 0.5 = 0.5, and
    // the modulo restarts the phase every 0.6 seconds.
    float waveSin = Mathf.Sin(2 * Mathf.PI * (m_time % k_waveVariancePeriod)) * k_waveMaxVariance;

    // A squared distance of 5 means the input is about 2.24 units from k_headPos; farther out, all
    // wind points at the head point, and closer in, it points at each strand's root.
    if (distSq >= 5.0f) {
      for (int i = 0; i < m_strands.Count; i++) {
        // Even and odd strands are pushed to opposite sides of the wave, scaled by Random.value in
        // [0, 1], which spreads neighbouring strands apart.
        float even_odd = (i % 2 == 0) ? 1.0f : -1.0f;
        var tangent = new Vector2(normal.y, -normal.x);
        Vector2 future_pos = pos + tangent * waveSin * UnityEngine.Random.value * even_odd;

        Vector2 wind = (k_headPos - future_pos).normalized * k_blowSpeed;

        List<HairSegment> segments = m_strands[i].Segments;
        // Segment 0 is skipped, so only the rest of the strand receives the wind velocity.
        for (int j = 1; j < segments.Count; j++) {
          segments[j].LinearVelocity = wind;
        }
      }
    } else {
      for (int i = 0; i < m_strands.Count; i++) {
        float even_odd = (i % 2 == 0) ? 1.0f : -1.0f;
        Vector2 root = m_strands[i].Root.transform.position;
        var normal_ = (root - k_headPos).normalized;
        // The tangent here runs perpendicular to the head-to-root direction, so the jitter sweeps
        // across each root instead of across the input direction.
        var tangent = new Vector2(normal_.y, -normal_.x);
        Vector2 future_pos = pos + tangent * waveSin * UnityEngine.Random.value * even_odd;

        Vector2 wind = (root - future_pos).normalized * k_blowSpeed;

        List<HairSegment> segments = m_strands[i].Segments;
        for (int j = 1; j < segments.Count; j++) {
          segments[j].LinearVelocity = wind;
        }
      }
    }

    for (int i = 0; i < m_strands.Count; i++) {
      List<HairSegment> segments = m_strands[i].Segments;
      for (int j = 0; j < segments.Count; j++) {
        float heat_time = deltaTime;
        // Wetness falls by one unit per second of game time and stops at zero; Wet 0.5 with
        // deltaTime 0.02 becomes 0.48.
        segments[j].Wet = Mathf.Max(0.0f, segments[j].Wet - heat_time);
      }
    }

    // Attachments are thrown only after one second of holding, outward from the input at speed 40,
    // then the list is cleared so this runs once per activation.
    if (m_attachments.Count > 0 && m_time > k_attachmentTime)
    {
      for (int i = 0; i < m_attachments.Count; i++)
      {
        var vel = ((Vector2)m_attachments[i].Transform.position - pos).normalized * k_attachmentForce;
        m_attachments[i].SetState(Attachment.AttachmentState.FREE);
        m_attachments[i].Velocity = vel;
      }
      m_attachments.Clear();
    }

    ParticleService.Transform.up = m_dryerTarget - ParticleService.Transform.position;
    Vector2 particleSystemPos = ParticleService.Transform.position;
    // Angle from the particle system to the target minus π/2, so a target straight above gives
    // atan2(dy, 0) − π/2 = 0 and no rotation.
    float rotation = Mathf.Atan2(m_dryerTarget.y - particleSystemPos.y, m_dryerTarget.x - particleSystemPos.x) - Mathf.PI / 2;
    ParticleService.SetRotation(SalonParticleService.ParticleType.DRYER, -rotation);
    ParticleService.PlayAt(SalonParticleService.ParticleType.DRYER, pos);
  }

  public override string GetRewardName()
  {
    return "HairTool_Dryer";
  }
}
