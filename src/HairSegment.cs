/*
 * Models one link of a HairStrand chain: a position, previous position, angle and length, with
 * neighbours found through Strand and IndexInStrand. Angles are in degrees, with 0 pointing
 * straight down (−Y) and 90 pointing toward +X. The simulation methods make up a position-based
 * step: SimulationIntegrate applies gravity and damping and moves Pos, and SimulationSolve pulls a
 * segment back to its predecessor's length. The joint-limit methods re-derive each angle, clamp it
 * through FreedomRange and re-place the next segment. SimulationVelocity then rebuilds velocity
 * from the movement since PrevPos.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class HairSegment
{
    public HairStrand Strand
    {
        get;
        set;
    }
    public int IndexInStrand
    {
        get;
        private set;
    }
    public bool IsRoot
    {
        get;
        private set;
    }
    public float Length
    {
        get;
        private set;
    }
    public float StrandLength
    {
        get;
        private set;
    }
    public FreedomRange Range
    {
        get;
        private set;
    }
    public float Wet
    {
        get;
        set;
    }
    /// <summary>
    /// Free segments get gravity and code simulation, and Stiff segments get code simulation
    /// without gravity. Locked and LockedFromRoot are both kinematic without gravity;
    /// LockedFromRoot also saves StyledAngle in CreateData.
    /// </summary>
    public enum HairState
    {
        LockedFromRoot,
        Locked,
        Stiff,
        Free
    }
    public HairState State
    {
        get;
        private set;
    }
    public enum SimulationMode
    {
        Kinematic,
        Code
    }
    public SimulationMode SimMode
    {
        get;
        private set;
    }
    public Vector2 Pos
    {
        get;
        private set;
    }
    public Vector2 PrevPos
    {
        get;
        private set;
    }
    public float Angle
    {
        get;
        private set;
    }
    public float StyledAngle
    {
        get;
        private set;
    }
    public Vector2 LinearVelocity = Vector3.zero;
    public float AngularVelocity;
    public float InvMass
    {
        get;
        private set;
    }
    public float GravityScale
    {
        get;
        private set;
    }
    public float LinearDamping
    {
        get;
        private set;
    }
    public float AngularConstraintDamping
    {
        get;
        private set;
    }
    public const float k_managedAngularConstraintDamping = 1f;
    public const float k_normalLinearDamping = 8f;

    public HairSegment()
    {
        InvMass = 1.0f;
        GravityScale = 1f;
    }
    public void DestroySegment()
    {
        Strand = null;
    }
    /// <summary>
    /// Fills this segment as a point partway along in_segment, for example when splitting a
    /// segment. Inverse mass and velocity are blended toward the next segment by t, and everything
    /// else comes from in_segment. On the last segment the "next" is in_segment itself, so the
    /// blend returns its own values. Range is cleared, so joint limits skip this segment, and Pos
    /// is not copied.
    /// </summary>
    public void Copy(HairSegment in_segment, float t, HairState initialState)
    {
        HairSegment nextSegment = in_segment.GetNextSegment();
        if (nextSegment == null)
        {
            nextSegment = in_segment;
        }

        Wet = in_segment.Wet;

        Length = in_segment.Length;
        Angle = in_segment.Angle;
        StyledAngle = in_segment.StyledAngle;
        Range = null;

        InvMass = Mathf.Lerp(in_segment.InvMass, nextSegment.InvMass, t);

        GravityScale = in_segment.GravityScale;
        LinearDamping = in_segment.LinearDamping;
        AngularConstraintDamping = in_segment.AngularConstraintDamping;

        LinearVelocity = Vector2.Lerp(in_segment.LinearVelocity, nextSegment.LinearVelocity, t);

        SetHairState(initialState);
    }
    public void SetLength(float in_length)
    {
        Length = in_length;
    }
    public void SetStrandLength(float in_strandLength)
    {
        StrandLength = in_strandLength;
    }
    public void SetAngle(float in_angle)
    {
        Angle = in_angle;
    }
    public void RecordStyledAngle()
    {
        StyledAngle = Angle;
    }
    public void SetFreedomRange(FreedomRange in_range)
    {
        Range = in_range;
    }
    public void SetSimulationMode(SimulationMode in_state)
    {
        SimMode = in_state;
    }
    public void SetLinearDamping(float in_damping)
    {
        LinearDamping = in_damping;
    }
    public void SetAngularConstraintDamping(float in_damping)
    {
        AngularConstraintDamping = in_damping;
    }
    public void SetIndexInStrand(int in_index)
    {
        IndexInStrand = in_index;
    }
    /// <summary>
    /// Returns null for a detached segment or for the last one in its strand.
    /// </summary>
    public HairSegment GetNextSegment()
    {
        if (Strand == null)
            return null;

        if (Strand.SegmentCount == IndexInStrand + 1)
            return null;

        return Strand.GetSegment(IndexInStrand + 1);
    }
    public HairSegment GetPreviousSegment()
    {
        if (Strand == null || IndexInStrand == 0)
            return null;

        return Strand.GetSegment(IndexInStrand - 1);
    }
    /// <summary>
    /// Needs the previous segment to be placed already, so it must be called root to tip. Segment 0
    /// sits on the root transform. For example, a predecessor at (0, 0) with angle 90 and length 2
    /// puts this segment at (2, 0). PrevPos is matched to Pos so no velocity is implied.
    /// </summary>
    public void SetSegmentPositionFromAngle()
    {
        if (IndexInStrand == 0)
        {
            Pos = Strand.Root.transform.position;
        }
        else
        {
            HairSegment prevSegment = GetPreviousSegment();
            Pos = prevSegment.Pos + new Vector2(Mathf.Sin(prevSegment.Angle * Mathf.Deg2Rad) * prevSegment.Length, -Mathf.Cos(prevSegment.Angle * Mathf.Deg2Rad) * prevSegment.Length);
        }
        PrevPos = Pos;
    }
    public void SetHairState(HairState in_state)
    {
        switch (in_state)
        {
            case HairState.Free:
                GravityScale = 1f;
                SetSimulationMode(SimulationMode.Code);
                break;
            case HairState.Locked:
                GravityScale = 0f;
                SetSimulationMode(SimulationMode.Kinematic);
                break;
            case HairState.LockedFromRoot:
                GravityScale = 0f;
                SetSimulationMode(SimulationMode.Kinematic);
                break;
            case HairState.Stiff:
                GravityScale = 0f;
                SetSimulationMode(SimulationMode.Code);
                break;
        }
        State = in_state;
    }
    /// <summary>
    /// Setting both positions zeroes the velocity that SimulationVelocity would read, whereas
    /// MovePosition shifts both and keeps their difference.
    /// </summary>
    public void SetPosition(Vector2 in_pos)
    {
        Pos = in_pos;
        PrevPos = in_pos;
    }
    public void MovePosition(Vector2 in_delta)
    {
        Pos += in_delta;
        PrevPos += in_delta;
    }
    /// <summary>
    /// The last segment has no next point to aim at, so it gets 0. For example, next directly below
    /// gives atan2 −90 + 90 = 0, and next to the right gives 90.
    /// </summary>
    public void RecalculateAngle()
    {
        HairSegment nextSegment = GetNextSegment();
        if (nextSegment == null)
        {
            Angle = 0f;
        }
        else
        {
            Vector2 dir = nextSegment.Pos - Pos;
            Angle = Mathf.Repeat(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90f, 360f);
        }
    }
    public void SetInverseMass(float in_invMass)
    {
        InvMass = in_invMass;
    }
    /// <summary>
    /// The damping factor is clamped at 0 so large damping never reverses velocity. For example,
    /// damping 8 with step 0.02 keeps 0.84 of the velocity, while step 0.2 would give −0.6 and is
    /// clamped to 0. PrevPos is left alone so SimulationVelocity later sees the full move.
    /// </summary>
    public void SimulationIntegrate(float in_t)
    {
        LinearVelocity += Physics2D.gravity * GravityScale * in_t;
        LinearVelocity *= Mathf.Max(1f - LinearDamping * in_t, 0f);
        Pos += LinearVelocity * in_t;
    }
    /// <summary>
    /// The angle is judged relative to the previous segment's angle, or to the head's angle for
    /// segment 0. Whenever a Range exists, the next segment is re-placed at exactly Length, even if
    /// nothing was corrected. Returns true only when the range clamped the angle; without a Range
    /// it returns false and the next segment is not moved.
    /// </summary>
    public bool SimulationEnforceJointLimits()
    {
        bool changedFromConstraint = false;

        HairSegment prevSegment = GetPreviousSegment();
        HairSegment nextSegment = GetNextSegment();
        if (nextSegment != null)
        {
            Vector2 nextPos = nextSegment.Pos;
            Vector2 dir = nextPos - Pos;
            Angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg; // NOTE: rotate Vector2.UP to align with Z.
            Angle += 90f;
            if (Angle < 0f || Angle >= 360f)
                Angle = Mathf.Repeat(Angle, 360f);

            bool correctedThisPass = false;
            if (Range != null)
            {
                float startingAngle = prevSegment != null ? prevSegment.Angle : Strand.Root.Head.Angle;
                if (startingAngle < 0f || startingAngle >= 360f)
                    startingAngle = Mathf.Repeat(startingAngle, 360f);

                // Wraps into 0 to 360; for example, an angle of 10 on a parent at 350 gives −340 +
                // 360 = 20.
                float relativeAngle = Angle - startingAngle;
                if (relativeAngle < 0f)
                    relativeAngle += 360f;

                correctedThisPass = Range.CorrectAngle(ref relativeAngle);
                if (correctedThisPass)
                    Angle = Mathf.Repeat(startingAngle + relativeAngle, 360f);

                nextPos.x = Pos.x + Mathf.Sin(Angle * Mathf.Deg2Rad) * Length;
                nextPos.y = Pos.y - Mathf.Cos(Angle * Mathf.Deg2Rad) * Length;
                nextSegment.Pos = nextPos;
            }

            if (correctedThisPass)
            {
                // With the managed damping of 1, the next segment's PrevPos becomes its new Pos,
                // which cancels the velocity the correction would otherwise create. Smaller values
                // keep part of it.
                nextSegment.PrevPos = Vector2.Lerp(nextSegment.PrevPos, nextSegment.Pos, AngularConstraintDamping);

                if (IndexInStrand == 0)
                    Strand.SetRestingOnPeg();
            }

            changedFromConstraint = correctedThisPass;
        }

        return changedFromConstraint;
    }
    /// <summary>
    /// Does the same angle recomputation without the range check, re-placing the next segment at
    /// exactly Length. Returns true whenever a next segment exists.
    /// </summary>
    public bool SimulationEnforceJointLimitsDistanceOnly()
    {
        HairSegment nextSegment = GetNextSegment();
        if (nextSegment != null)
        {
            Vector2 nextPos = nextSegment.Pos;
            Vector2 dir = nextPos - Pos;
            Angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg; // NOTE: rotate Vector2.UP to align with Z.
            Angle += 90f;
            if (Angle < 0f || Angle >= 360f)
                Angle = Mathf.Repeat(Angle, 360f);

            nextPos.x = Pos.x + Mathf.Sin(Angle * Mathf.Deg2Rad) * Length;
            nextPos.y = Pos.y - Mathf.Cos(Angle * Mathf.Deg2Rad) * Length;

            nextSegment.Pos = nextPos;
            return true;
        }
        return false;
    }
    public void SimulationResetVelocity()
    {
        PrevPos = Pos;
        LinearVelocity = Vector2.zero;
    }
    /// <summary>
    /// Pulls this segment back to the predecessor's Length. For example, length 1 at distance 2
    /// gives diff −0.5. When the predecessor is code-simulated and not segment 0, the move is split
    /// by inverse mass, so with equal masses each side moves 0.5 and the distance ends at 1.
    /// Otherwise this segment takes the whole correction. A zero distance is skipped because the
    /// ratio would divide by zero.
    /// </summary>
    public void SimulationSolve()
    {
        HairSegment prevSegment = GetPreviousSegment();
        if (prevSegment == null)
            return;

        Vector2 prevPos = prevSegment.Pos;
        Vector2 pos = Pos;
        Vector2 posDelta = pos - prevPos;
        float posDeltaDist = posDelta.magnitude;
        if (posDeltaDist != 0)
        {
            float diff = prevSegment.Length / posDeltaDist - 1f;
            Vector2 correction = posDelta * diff;
            if (IndexInStrand > 1 && prevSegment.SimMode == HairSegment.SimulationMode.Code)
            {
                float invCorrectionMass = InvMass + prevSegment.InvMass;
                prevPos -= correction * (prevSegment.InvMass / invCorrectionMass);
                pos += correction * (InvMass / invCorrectionMass);
                prevSegment.Pos = prevPos;
            }
            else
            {
                pos += correction;
            }
            Pos = pos;
        }
    }
    /// <summary>
    /// Velocity is the displacement times the inverse step; for example, a move of 0.1 with
    /// in_invDT 50 gives 5. Resetting PrevPos starts the next step fresh.
    /// </summary>
    public void SimulationVelocity(float in_invDT)
    {
        LinearVelocity = (Pos - PrevPos) * in_invDT;

        PrevPos = Pos;
    }
    /// <summary>
    /// Draws a red sphere at the root's depth, a yellow line for the segment's direction and
    /// length, and, when present, the range toggles at half length around the parent angle.
    /// </summary>
    public void DrawGizmos()
    {
        Vector3 pos = Pos;
        pos.z = Strand.Root.transform.position.z;

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pos, 0.1f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(pos, pos + new Vector3(Mathf.Sin(Angle * Mathf.Deg2Rad) * Length, -Mathf.Cos(Angle * Mathf.Deg2Rad) * Length));

        if (Range != null)
        {
            HairSegment prevSegment = GetPreviousSegment();
            Range.DrawGizmos(pos, prevSegment != null ? prevSegment.Angle : Strand.Root.Head.Angle, Length * 0.5f);
        }
    }
    /// <summary>
    /// LockedFromRoot segments save their styled angle rather than the current simulated one.
    /// </summary>
    public Data CreateData()
    {
        return new Data()
        {
            Length = Length,
            Angle = State == HairState.LockedFromRoot ? StyledAngle : Angle,
            State = (int)State,
        };
    }
    /// <summary>
    /// Sets Angle and StyledAngle from the same value; positions are not touched. Always returns
    /// true.
    /// </summary>
    public bool ApplyData(Data in_data)
    {
        SetLength(in_data.Length);
        Angle = in_data.Angle;
        StyledAngle = in_data.Angle;
        SetHairState((HairState)in_data.State);

        return true;
    }
    public class Data
    {
        public float Length;
        public int State;
        public float Angle;
        public Data() { }
    }
    /// <summary>
    /// Holds ascending toggle angles, relative to the parent angle, that split the circle into
    /// alternating free and hard zones. The span below the first toggle is free, and with an odd
    /// count the last hard zone runs on to 360.
    /// </summary>
    public class FreedomRange
    {
        private float[] m_toggleAngles;
        public FreedomRange(float[] in_toggles)
        {
            m_toggleAngles = in_toggles;
        }
        public FreedomRange(FreedomRange in_from)
        {
        }
        /// <summary>
        /// Counts the toggles at or below the angle, and an odd count means the angle sits in a
        /// hard zone, which is then snapped to the nearer edge. For example, with toggles {30, 60}:
        /// 45 is hard and, being an exact tie, goes to the upper edge 60; 20 is hard and snaps to
        /// 30; 10 and 70 are free and are left as they are.
        /// </summary>
        public bool CorrectAngle(ref float in_angle)
        {
            int i = 0;
            bool inHardZone = false;
            while (i < m_toggleAngles.Length && in_angle >= m_toggleAngles[i])
            {
                ++i;
                inHardZone = !inHardZone;
            }

            if (!inHardZone)
                return false;

            float belowAngle = i == 0 ? 0f : m_toggleAngles[i - 1];
            float aboveAngle = i == m_toggleAngles.Length ? 360f : m_toggleAngles[i];
            if (in_angle - belowAngle < aboveAngle - in_angle)
                in_angle = belowAngle;
            else
                in_angle = aboveAngle;

            return true;
        }
        public bool IsAngleInHardZone(float in_angle)
        {
            int i = 0;
            bool inHardZone = false;
            while (i < m_toggleAngles.Length && in_angle >= m_toggleAngles[i])
            {
                ++i;
                inHardZone = !inHardZone;
            }

            return inHardZone;
        }
        /// <summary>
        /// Draws one line per toggle, alternating magenta and blue, starting with magenta.
        /// </summary>
        public void DrawGizmos(Vector3 in_pos, float in_angle, float in_length)
        {
            int i = 0;
            bool orange = false;
            while (i < m_toggleAngles.Length)
            {
                Gizmos.color = orange ? Color.blue : Color.magenta;
                Gizmos.DrawLine(in_pos, in_pos + new Vector3(Mathf.Sin((in_angle + m_toggleAngles[i]) * Mathf.Deg2Rad) * in_length, -Mathf.Cos((in_angle + m_toggleAngles[i]) * Mathf.Deg2Rad) * in_length, 0f));
                ++i;
                orange = !orange;
            }
        }
        /// <summary>
        /// Only the leading entries below 360 count; the first value at or above 360 ends the list.
        /// The kept angles are reflected as 360 − a in reverse order, and an odd count gets a
        /// leading 0 so the zones stay hard and free in the right places. For example, {30, 60, 90}
        /// becomes {0, 270, 300, 330}, while {30, 60} becomes {300, 330}.
        /// </summary>
        public static float[] Mirror(float[] in_angles)
        {
            int size = 0;
            while (size < in_angles.Length && in_angles[size] < 360f)
            {
                ++size;
            }
            bool odd = (size & 1) == 1;
            List<float> angles = new List<float>();
            if (odd)
                angles.Add(0f);

            for (int i = size - 1; i >= 0; --i)
            {
                angles.Add(360f - in_angles[i]);
            }

            return angles.ToArray();
        }
    }
}
