using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class HairStrand
{
    private const int k_maxQuads = 512;
    private const float k_idealSliceLength = 0.2f;
    private const int k_sliceCrossDivisions = 5;
    private const float k_sliceCrossDivisionStep = 1.0f/(k_sliceCrossDivisions-1);
    private const float k_sliceCrossDivisionStep2 = 2.0f/(k_sliceCrossDivisions-1);
    private const int k_sliceQuadCount = k_sliceCrossDivisions-1;
    private const int k_numRootSlices = k_sliceCrossDivisions;
    private const float k_maxSegmentLength = 1;
    private const float k_simulationSolveIterations = 2;
    private const float k_rootPivotFactor = 0.5f;
    private const float k_preRootGeometryScaleBase = 1.0f;
    private const float k_preRootGeometryScaleExtension = 0.0f;
    private const float k_curveFadeStart = 0.5f;
    private const float k_curveFadeLength = k_maxSegmentLength;

    public HairStrand(float in_maxLength, float in_minCutLength, HairTextureSet in_texSet, int in_index)
    {
        MaxLength = in_maxLength;
        m_invMaxLength = MaxLength != 0 ? 1.0f / MaxLength : 0.0f;
        MinCutLength = Mathf.Max(in_minCutLength, 0.0f);
        Tex = in_texSet;
        Index = in_index;
        StrandTex = Tex.GetStrand(Index);
        m_onePixelW = 1.0f / Tex.Texture.w;
        m_onePixelH = 1.0f / Tex.Texture.h;
        CalculatePreRootLength();
        IsDry = false;
    }

	#region Properties

    public int Index {
        get;
        private set;
    }

    public int Layer
    {
        get;
        set;
    }

    public StrandType Type {
        get 
        { 
            if(Root != null) 
                return Root.StrandType; 
            return StrandType.COUNT; 
        }
    }

    public enum StrandType {
        FRONT = 0,
        BACK = 1,
        PONYTAIL = 2,
        COUNT = 3
    }

    public bool DisableAngularConstraints
    {
        get;
        set;
    }

    public bool DisableVelocity
    {
        get;
        set;
    }

    public bool StructureChanged
    {
        get;
        private set;
    }

    public HairRoot Root
    {
        get;
        private set;
    }

	List<HairSegment> m_segments = new List<HairSegment>();
    public List<HairSegment> Segments
    {
        get { return m_segments; }
    }

    public int SegmentCount {
        get { return m_segments.Count; }
    }
    
    public float Length
    {
        get;
        private set;
    }

    public float MaxLength
    {
        get;
        private set;
    }

    public float MinCutLength
    {
        get;
        private set;
    }

    public HairTextureSet Tex
    {
        get;
        private set;
    }

    public HairTextureSet.Strand StrandTex {
        get;
        private set;
    }

	private float MotionDamping
    {
        get { return Root != null && Root.Head != null ? Root.Head.MotionDamping : 0.0f; }
    }

    public bool RestingOnPeg {
        get;
        private set;
    }

	#endregion

    public bool DisablePassiveDry {
        get;
        set;
    }

    public bool IsDry {
        get;
        set;
    }

    public bool Interactable {
        get { return OnUpdate == null; }
    }

    public event Action<HairStrand> OnUpdate;
    
    public void DestroyStrand()
    {
        Root = null;

        for(int i = 0; i < SegmentCount; i++) {
            m_segments[i].DestroySegment();
        }
        m_segments.Clear ();
        m_controlPoints.Clear();
        m_drawingPoints.Clear();
        m_drawingPointDistance.Clear();

        Tex = null;
        StrandTex = null;

        GameObject.Destroy(m_mesh);
    }

    #region Structure

    public void SetRoot(HairRoot in_root) {
        Root = in_root;
    }

    public void InitializeStrandPosition(float in_angle = 180.0f)
    {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetAngle(in_angle);
            m_segments[i].SetSegmentPositionFromAngle();
            m_segments[i].RecordStyledAngle();
        }
    }

    public void InitializeStrandPositionFromAngles()
    {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetSegmentPositionFromAngle();
            m_segments[i].RecordStyledAngle();
        }
    }

    public void RecordStyledAngle() {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].RecordStyledAngle();
        }
    }

    public void SetHairState(HairSegment.HairState in_state) {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetHairState(in_state);
        }
    }
    
    public void SetSimulationMode(HairSegment.SimulationMode in_state) {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetSimulationMode(in_state);
        }
    }

    public void SetPegAngles(float[] in_pegs)
    {
        PegAngles = in_pegs;
        StructureChanged = true;
    }

    public void SetFlexAngles(float[] in_flex)
    {
        FlexAngles = in_flex;
        StructureChanged = true;
    }

    public void SetMousseFlexAngles(float[] in_flex)
    {
        MousseFlexAngles = in_flex;
        StructureChanged = true;
    }

    public void SetMousseFlexAnglesFromRegular()
    {
        MousseFlexAngles = FlexAngles;
        StructureChanged = true;
    }

    public void RecalculateFreedomRanges() {
        if (m_segments.Count == 0)
            return;

        m_segments[0].SetFreedomRange(m_segments[0].State != HairSegment.HairState.Stiff && PegAngles != null ? new HairSegment.FreedomRange (PegAngles) : null);

        for (int i = 1; i < m_segments.Count; i++)
        {
            float[] angles = m_segments[i].State == HairSegment.HairState.Stiff ? MousseFlexAngles : FlexAngles;

            if (angles != null && angles.Length > 0)
            {
                float length = m_segments[i].StrandLength;
                int idx1 = Mathf.FloorToInt(length);
                int idx2 = Mathf.CeilToInt(length);
                float alpha = length - idx1;

                idx1 = Mathf.Min(idx1, angles.Length - 1);
                idx2 = Mathf.Min(idx2, angles.Length - 1);

                float delta = Mathf.Lerp(angles[idx1], angles[idx2], alpha) * m_segments[i].Length;

                m_segments[i].SetFreedomRange(delta < 180.0f ? new HairSegment.FreedomRange(new float[] { delta, 360.0f - delta }) : null);
            }
            else
            {
                m_segments[i].SetFreedomRange(null);
            }
        }
    }

    public void RemoveRoot() {
        Root = null;
    }

    public void InsertSegment(HairSegment in_segment, int in_index) {
        in_segment.Strand = this;
        m_segments.Insert(in_index, in_segment);

        RenumberSegments();
        
        StructureChanged = true;
    }

    public void RemoveSegment(HairSegment in_segment) {
        in_segment.DestroySegment();
        m_segments.RemoveAt(in_segment.IndexInStrand);

        RenumberSegments();
        
        StructureChanged = true;
    }

    public void RemoveRange(int in_start, int in_count) {
        for (int i = 0; i < in_count; i++) {
            HairSegment segment = m_segments[in_start + i];
            segment.DestroySegment();
        }

        m_segments.RemoveRange(in_start, in_count);

        RenumberSegments();

        StructureChanged = true;
    }

    public void SetStructureChanged()
    {
        StructureChanged = true;
    }

    public void RenumberSegments() {
        Length = 0;

        for (int i = 0; i < m_segments.Count; i++) {
            m_segments [i].SetIndexInStrand (i);
            m_segments[i].SetStrandLength(Length);
            if (i + 1 < m_segments.Count)
                Length += m_segments [i].Length;
        }
    }

    public void RecalculateLength() {
        float l = 0;
        for (int i = 0; i < m_segments.Count - 1; i++) {
            m_segments [i].SetStrandLength (l);
            l += m_segments [i].Length;
        }
        Length = l;
    }

    public HairSegment GetSegment(int in_index)
    {
        return m_segments[in_index];
    }

    public HairSegment GetSegmentNearestRoot () {
        return m_segments.Count > 0 ? m_segments [0] : null;
    }

    public HairSegment GetSegmentNearestTip () {
        return m_segments.Count > 0 ? m_segments [m_segments.Count-1] : null;
    }

    public HairSegment GetUnfixedSegmentNearestRoot () {
        for (int i = 0; i < m_segments.Count; i++) 
        {
            if(m_segments[i].State != HairSegment.HairState.Locked)
                return m_segments[i];
        }
        return null;
    }

    public HairSegment GetSegmentAtLength(float in_length, int in_fromIndex = 0)
    {
        HairSegment segment = null;
        if (in_length <= Length)
        {
            for (int j = in_fromIndex; j < SegmentCount - 1; j++)
            {
                segment = m_segments[j];
                if (in_length < segment.StrandLength + segment.Length)
                    break;
            }
        }
        return segment;
    }

    public float GetWidth(float in_length)
    {
		return Root.WidthMultiplier * StrandTex.GetWidth(in_length * m_invMaxLength);
    }
    
    #endregion

    #region Dynamics

    public void ResetVelocity() {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SimulationResetVelocity();
        }
    }

    public void SetLinearDamping(float in_val) {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetLinearDamping(in_val);
        }
    }

    public void SetAngularConstraintDamping(float in_val) {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments[i].SetAngularConstraintDamping(in_val);
        }
    }

    public void LineUpSegments(Vector2 in_target, int in_count) {

        Vector2 position = (Vector2)Root.transform.position;
        Vector2 direction = in_target - position;
        Vector2 dir = direction.normalized;

        for (int i = 0; i < in_count; i++)
        {
            m_segments[i].SetHairState(HairSegment.HairState.LockedFromRoot);
            m_segments[i].SetPosition(position);
            position += dir * m_segments[i].Length;
        }

        for (int j = 0; j < in_count; j++) 
        {
            m_segments[j].RecalculateAngle();
            m_segments[j].RecordStyledAngle();
        }

        for (int i = in_count; i < m_segments.Count; i++) 
        {
            m_segments[i].SetHairState(HairSegment.HairState.Free);
        }
    }
    
    public void LockSegmentsInsideHardZone(float in_length) {
        if (m_segments.Count == 0)
            return;

        for (int i = 0; i < m_segments.Count - 1; i++) {
            float thisAngle = m_segments[i].Angle;
            float prevAngle = i > 0 ? m_segments[i-1].Angle : Root.Head.Angle;
            float rAngle = Mathf.Repeat (thisAngle - prevAngle, 360);
            if (m_segments [i].StrandLength < in_length && m_segments [i].Range.IsAngleInHardZone (rAngle)) {
                if(i==0)
                    m_segments[i].SetHairState(HairSegment.HairState.LockedFromRoot);
                m_segments[i+1].SetHairState (HairSegment.HairState.LockedFromRoot);
            } else {
                if(i==0)
                    m_segments[i].SetHairState(HairSegment.HairState.Free);
                m_segments[i + 1].SetHairState (HairSegment.HairState.Free);
            }
        }
    }

    public void LockSegments(float in_length) {
        if (m_segments.Count == 0)
            return;

        m_segments[0].SetHairState (HairSegment.HairState.LockedFromRoot);
        for (int i = 0; i < m_segments.Count -1; i++) {
            if (m_segments[i].StrandLength < in_length) {
                m_segments[i].SetHairState (HairSegment.HairState.LockedFromRoot);
            } else {
                break;
            }
        }
    }

    public void RecalculateWeights() {
        for (int i = 0; i < m_segments.Count; i++) {
            m_segments [i].SetInverseMass (1.0f / ((m_segments.Count * 5) - i));
        }
    }

    public void Simulate(float in_dt) {

        if (in_dt == 0)
            return;

        float invDT = 1.0f / in_dt;

        RestingOnPeg = false;
        UpdateRootTracking ();
        for(int x = 1; x < m_segments.Count; x++) {
            if(m_segments[x].SimMode == HairSegment.SimulationMode.Code)
                m_segments[x].SimulationIntegrate (in_dt);
        }

        for(int y = 0; y < k_simulationSolveIterations; y++) {
            for(int x = 1; x < m_segments.Count; x++) {
                if(m_segments[x].SimMode == HairSegment.SimulationMode.Code)
                    m_segments[x].SimulationSolve();
            }
        }

        if (!DisableAngularConstraints)
        {
            for (int x = 0; x < m_segments.Count - 1; x++)
            {
                if (m_segments[x + 1].SimMode == HairSegment.SimulationMode.Code)
                    m_segments[x].SimulationEnforceJointLimits();
            }
        }
        else
        {
            for (int x = 0; x < m_segments.Count - 1; x++)
            {
                if (m_segments[x + 1].SimMode == HairSegment.SimulationMode.Code)
                    m_segments[x].SimulationEnforceJointLimitsDistanceOnly();
            }
        }
		if (!DisableVelocity) {
			for (int x = 1; x < m_segments.Count; x++) {
                if (m_segments[x].SimMode == HairSegment.SimulationMode.Code)
                    m_segments[x].SimulationVelocity (invDT);
			}
		}
	}
    
    public void CalculateHeadTangentAngle() {
        Vector2 tangent = (Vector2)Root.Head.GetInnerRootClipperOrigin(0.0f) - (Vector2)Root.transform.position;
        HeadTangentAngle = Mathf.Repeat(Mathf.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg + 90.0f, 360.0f);
    }

    public void UpdateRootTracking() {
        Vector2 rootPosition = m_segments[0].Pos;
        m_segments [0].SetPosition ((Vector2)Root.transform.position);

        Vector2 delta = m_segments[0].Pos - rootPosition;
        if (delta.sqrMagnitude > 0 && MotionDamping > 0) {
            delta *= MotionDamping;
            for (int i = 1; i < m_segments.Count; i++) {
                m_segments [i].MovePosition (delta);
            }
        }

        CalculateHeadTangentAngle();

        float rootAngleDelta = RootAngle;
        RootAngle = Root.Head != null ? Root.Head.Angle : 0.0f;

        int loutSeg = 0;
        Vector2 newPos;

        float stiffness = Root.Head != null ? Root.Head.LockedHairStiffnessAtRoot : 1.0f;
        float stiffnessAttenuation = Root.Head != null ? Root.Head.LockedHairStiffnessAttenuation : 1.0f;
        float stiffnessVelocityDamping = Root.Head != null ? Root.Head.LockedHairVelocityDamping : 1.0f;

        for (; loutSeg < m_segments.Count - 1 && m_segments [loutSeg].State == HairSegment.HairState.LockedFromRoot; loutSeg++) {
            float targetAngle = Mathf.Repeat (m_segments[loutSeg].StyledAngle + RootAngle, 360);

            m_segments[loutSeg].AngularVelocity += Mathf.DeltaAngle(m_segments[loutSeg].Angle, targetAngle) * stiffness;
            m_segments[loutSeg].AngularVelocity *= stiffnessVelocityDamping;
            float newAngle = Mathf.Repeat (m_segments [loutSeg].Angle + m_segments [loutSeg].AngularVelocity, 360);
            newPos.x = m_segments [loutSeg].Pos.x + Mathf.Sin (newAngle * Mathf.Deg2Rad) * m_segments [loutSeg].Length;
            newPos.y = m_segments [loutSeg].Pos.y - Mathf.Cos (newAngle * Mathf.Deg2Rad) * m_segments [loutSeg].Length;
            m_segments [loutSeg].SetAngle (newAngle);
            m_segments [loutSeg + 1].SetPosition (newPos);

            stiffness *= stiffnessAttenuation;
        }
    }

    #endregion

    #region Trimming
    
    public void SetRestingOnPeg () {
        RestingOnPeg = true;
    }

    public bool Cut(float in_length, bool in_feathered) {

        float length = Mathf.Clamp(in_length, MinCutLength, MaxLength);

        if (Length <= length)
            return false;

        if (SegmentCount < 2)
            return false;

        HairSegment segment = GetSegmentAtLength(length);

        if (segment == null)
            return false;

        int index = segment.IndexInStrand+1;
        int rem = SegmentCount - 1 - index;
        if (rem > 0)
        {
            RemoveRange(index, rem);
        }

        if (segment.Length > (length - segment.StrandLength))
        {
            segment.SetLength(length - segment.StrandLength);
            HairSegment prevSeg = segment.GetPreviousSegment();
            if (prevSeg != null)
            {
                prevSeg.SimulationEnforceJointLimits();
            }
        }

        ResetVelocity();
        RecalculateLength();

        StrandTex.Cut(Length * m_invMaxLength, in_feathered);

        return true;
    }
    
    public void Shave (bool in_buzz) {
        Root.RemoveStrand ();
        Root.SetState (in_buzz ? HairRoot.RootState.STUBBLE : HairRoot.RootState.BALD);
        RemoveRoot();
        DestroyStrand ();
    }

    #endregion

    #region Growth

    public void Grow(float in_length) {

        float length = Mathf.Clamp(in_length, MinCutLength, MaxLength);

        if (length <= Length)
            return;

        m_segments[SegmentCount - 1].SetLength(0);
        m_segments[SegmentCount - 1].SetHairState (HairSegment.HairState.Free);

        HairSegment segment = m_segments[SegmentCount - 2];

        float diff = length - Length;

        int subSegmentCount = Mathf.CeilToInt(((length - (segment.StrandLength + k_maxSegmentLength)) / k_maxSegmentLength));
        for (int i = 0; i < subSegmentCount; i++)
        {
            diff -= k_maxSegmentLength - segment.Length;
            segment.SetLength(k_maxSegmentLength);

            HairFactory.CreateHairSubSegment(segment, k_maxSegmentLength, HairSegment.HairState.Free);

            segment = m_segments[SegmentCount - 2];
        }

        segment.SetLength(segment.Length + diff);

        RecalculateLength();

        StrandTex.Grow(Length * m_invMaxLength);
    }
    
    #endregion

    #region Colour
    
    public void Style(HairTextureSet.Patterns.PatternType in_style, float in_pos) {
        StrandTex.Style((Length - in_pos) * m_invMaxLength, in_style);
    }

    public void Color(float in_length, Color[] in_color, bool in_fine = false) {
        StrandTex.Colour(in_color, in_fine, (Length - in_length) * m_invMaxLength, 0, true);
    }

    public void Color(float in_min, float in_max, Color[] in_color, bool in_fine = false) {
        StrandTex.Colour(in_color, in_fine, (Length - in_max) * m_invMaxLength, (in_max - in_min) * m_invMaxLength, true);
    }
    
    public Color GetAverageColorAtLength (float in_length) {
        Color c = StrandTex.GetAverageColour((Length - in_length) * m_invMaxLength);
        return c;
    }

    #endregion
    
    #region CalculationsForInput

    public bool CalculateHairInputData (Vector2 in_inputPosition, ref HairInputData ref_hairInputData, float in_widthRadius = 0, float in_endRadius = 0) {

        ref_hairInputData.strand = this;

        for (int seg = 0, lseg = SegmentCount - 1; seg < lseg; seg++) {

            HairSegment segment = m_segments[seg];

            float length = segment.Length;

            if (length <= 0)
            {
                continue;
            }

            Vector2 pos = segment.Pos;
            Vector2 p = in_inputPosition - pos;

            Vector2 dir = (m_segments[seg + 1].Pos - pos);
            
            dir /= length;

            // project segment on to p

            float d = Vector2.Dot(p, dir);

            if ((d < 0 || d > length)) {

                // input position is close to an endpoint

                if (seg == 0 && d < 0)
                {
                    if (p.sqrMagnitude < (in_endRadius * in_endRadius))
                    {
                        ref_hairInputData.segment = segment;
                        ref_hairInputData.length = 0;
                        ref_hairInputData.distance = p.magnitude;
                        return true;
                    }
                }
                else if (seg == lseg -1)
                {
                    Vector2 p2 = in_inputPosition - m_segments[seg + 1].Pos;
                    if (p2.sqrMagnitude < (in_endRadius * in_endRadius))
                    {
                        ref_hairInputData.segment = segment;
                        ref_hairInputData.length = Length;
                        ref_hairInputData.distance = p2.magnitude;
                        return true;
                    }
                }

                continue;
            }

            float l = segment.StrandLength + (d / (float)length) * segment.Length;
            float w = GetWidth(l) + in_widthRadius;

            // project p on to dir

            Vector2 proj = p - (d * dir);

            float ld = proj.sqrMagnitude;

            if (ld > (w*w))
                continue;

            ld = Mathf.Sqrt (ld);

            ref_hairInputData.segment = segment;
            ref_hairInputData.length = l;
            ref_hairInputData.distance = ld;
            return true;
        }
        return false;
    }
	
    #endregion
    
    #region Lifecycle

    public void Update() {

        UpdateMesh();

        if (OnUpdate != null)
            OnUpdate(this);
    }
    
    public void FixedUpdate() {
        if (StructureChanged) {
            RecalculateFreedomRanges();
        }

        Simulate(Time.fixedDeltaTime);

        StructureChanged = false;
    }

    #endregion

    #region Mesh

    float m_invMaxLength;

    Mesh m_mesh;
    int m_currentMeshSlices = 0;

    Vector3[] m_meshVertices = new Vector3[k_maxQuads * 2 + 2];
    Vector2[] m_meshUVs = new Vector2[k_maxQuads * 2 + 2];
    Color[] m_meshColors = new Color[k_maxQuads * 2 + 2];
    List<int> m_meshTriangles = new List<int>(k_maxQuads * 2 * 3);
    float m_currentSliceLength = k_idealSliceLength;
    float m_bezierControlPointDistance = 0.33333334f;
    float m_onePixelW;
    float m_onePixelH;
    float m_preRootGeometryLength;
    float m_preRootGeometryLengthScaled;
    float m_preRootTextureLength;

    List<Vector2> m_controlPoints = new List<Vector2>();
    List<Vector2> m_drawingPoints = new List<Vector2>();
    List<float> m_drawingPointDistance = new List<float>();

    float[] PegAngles;
    float[] FlexAngles;
    float[] MousseFlexAngles;
    float RootAngle;
    float HeadTangentAngle;
    float TangentRelativeAngle;

    public void UpdateMesh() {
        if (Root == null)
            return;
        
        bool recalculateUVs = true;
        if (m_mesh == null)
        {
            m_mesh = new Mesh();
            Root.Filter.mesh = m_mesh;
            recalculateUVs = true;
        }

        UpdateBezierPathTransforms();

        float sliceLength = k_idealSliceLength;
        if (m_currentSliceLength != sliceLength)
        {
            m_currentSliceLength = sliceLength;
            recalculateUVs = true;
        }

        CalculateMeshVertices ();
        m_mesh.vertices = m_meshVertices;

        if (recalculateUVs)
        {
            CalculateMeshUVs();
        }

        if(Root.Head.UseRootClipping)
        {
            ApplyRootClippers();
        }

        CalculateMeshColors();

        CalculateMeshTriangles();

        m_mesh.vertices = m_meshVertices;
        m_mesh.uv = m_meshUVs;
        m_mesh.colors = m_meshColors;
        m_mesh.SetTriangles(m_meshTriangles, 0);
    }

    public void UpdateBezierPathTransforms()
    {
        CalculateControlPoints();
        CalculateDrawingPoints ();
    }

    public void CalculateControlPoints()
    {
        m_controlPoints.Clear ();

        if (SegmentCount < 2)
            return;

        Vector2 p0 = m_segments [0].Pos;
        Vector2 p1 = m_segments [1].Pos;
        Vector2 tangent = (p1 - p0);
        Vector2 controlPoint = p0 + (m_bezierControlPointDistance * tangent);

        m_controlPoints.Add(p0);
        m_controlPoints.Add(controlPoint);

        for (int i = 1, li = SegmentCount-1; i < li; i++)
        {
            Vector2 prevP = m_segments[i-1].Pos;
            Vector2 p     = m_segments[i].Pos;
            Vector2 nextP = m_segments[i+1].Pos;

            Vector2 dir = (nextP - prevP).normalized;
            Vector2 cp = p - (m_bezierControlPointDistance * dir * m_segments[i-1].Length);
            Vector2 cn = p + (m_bezierControlPointDistance * dir * m_segments[i].Length);

            m_controlPoints.Add(cp);
            m_controlPoints.Add(p);
            m_controlPoints.Add(cn);
        }
        
        Vector2 ep0 = m_segments [SegmentCount-2].Pos;
        Vector2 ep1 = m_segments [SegmentCount - 1].Pos;
        Vector2 endTangent = (ep1 - ep0);
        Vector2 endControlPoint = ep1 - (m_bezierControlPointDistance * endTangent);

        m_controlPoints.Add(endControlPoint);
        m_controlPoints.Add(ep1);
    }

    public Vector2 CalculateBezierPoint(int segmentIndex, float t)
    {
        int cpiStart = segmentIndex * 3;
        float u = 1.0f - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;
        Vector2 p = uuu * m_controlPoints[cpiStart];
        p += 3 * uu * t * m_controlPoints[cpiStart + 1];
        p += 3 * u * tt * m_controlPoints[cpiStart + 2];
        p += ttt * m_controlPoints[cpiStart + 3];
        return p;
    }

    public Vector2 CalculateBezierTangent(int segmentIndex, float t)
    {
        int cpiStart = segmentIndex * 3;
        float u = 1.0f - t;
        float tt = t * t;
        float uu = u * u;
        float ut = t * u;
        Vector2 p = -3 * uu * m_controlPoints[cpiStart];
        p += 3 * uu * m_controlPoints[cpiStart + 1];
        p += -6 * ut * m_controlPoints[cpiStart + 1];
        p += -3 * tt * m_controlPoints[cpiStart + 2];
        p += 6 * ut * m_controlPoints[cpiStart + 2];
        p += 3 * tt * m_controlPoints[cpiStart + 3];
        return p;
    }

    public void CalculateDrawingPoints()
    {
        m_drawingPoints.Clear ();
        m_drawingPointDistance.Clear ();

        m_currentMeshSlices = 0;
        
        float pathDistance = 0;
        float currentDistance = 0;
        int lastSegmentIndex = m_segments.Count - 1;
        float segmentLength;
        float segmentLengthLast = 0;
        float offset = 0;
        float sliceNormalisedSegmentRemainder = 0;
        float sliceLengthNormalised = 1;

        TangentRelativeAngle = Mathf.Repeat(HeadTangentAngle - m_segments[0].Angle, 360.0f);
        float angleScale = Mathf.Abs(Mathf.Cos(TangentRelativeAngle * Mathf.Deg2Rad));
        angleScale *= angleScale;
        m_preRootGeometryLengthScaled = m_preRootGeometryLength * (k_preRootGeometryScaleBase + angleScale * k_preRootGeometryScaleExtension);

        float a = m_segments[0].Angle * Mathf.Deg2Rad;
        m_drawingPoints.Add(m_segments[0].Pos + new Vector2(Mathf.Sin(a) * -m_preRootGeometryLengthScaled, Mathf.Cos(a) * m_preRootGeometryLengthScaled));
        m_drawingPointDistance.Add(-m_preRootGeometryLengthScaled);

        for (int i = 0; i < lastSegmentIndex; i++)
        {
            segmentLength = m_segments[i].Length;
            
            if (segmentLength == 0)
            {
                continue;
            }
            
            segmentLengthLast = currentDistance;
            currentDistance = segmentLength;
            
            if ((sliceNormalisedSegmentRemainder >= 1))
            {
                sliceNormalisedSegmentRemainder -= 1;
                
                if (currentDistance != segmentLengthLast && sliceNormalisedSegmentRemainder != 0)
                {
                    sliceNormalisedSegmentRemainder *= segmentLengthLast / currentDistance;
                }
            }
            
            sliceLengthNormalised = 1.0f / currentDistance * m_currentSliceLength;
            offset = pathDistance;

            while (sliceNormalisedSegmentRemainder < 1)
            {
                m_drawingPoints.Add(CalculateBezierPoint(i, sliceNormalisedSegmentRemainder));
                m_drawingPointDistance.Add(offset);
                sliceNormalisedSegmentRemainder += sliceLengthNormalised;
                offset += m_currentSliceLength;
                m_currentMeshSlices++;
            }
            pathDistance += m_segments[i].Length;
        }
        
        m_drawingPoints.Add(m_segments[SegmentCount - 1].Pos);
        m_currentMeshSlices++;
        
        m_drawingPointDistance.Add(pathDistance);
    }

    public void CalculatePreRootLength()
    {
		float height = StrandTex.CompositeRegion.h;
		float styleHeight = StrandTex.StylePatterns [StrandTex.RootStyle].root.h;
        float normalised = styleHeight * k_rootPivotFactor;
		m_preRootGeometryLength = MaxLength * (normalised / height);
    }

    public void CalculateMeshVertices()
    {
        Vector3 strandStart = Root.transform.position;
        Vector2 vertStart = (Vector2)strandStart;
        Vector2 tangent;
        Vector2 normal;
        int vertexIndex = 0;

        float zTestSign = strandStart.z;
        if (zTestSign > 0) zTestSign = 0.01f;
        else if (zTestSign < 0) zTestSign = -0.01f;

        float t;
        HairShapeCurve shape = Root.ShapeCurve;
        float drawingPointToLengthScale = 1.0f / m_drawingPoints.Count * Length;
        for (int i = 0, li = m_drawingPoints.Count; i < li; i++)
        {
            float nLength = i * drawingPointToLengthScale;
            
            t = m_drawingPointDistance[i] * zTestSign;
            tangent = m_drawingPoints[Mathf.Min(i + 1, m_drawingPoints.Count - 1)] - m_drawingPoints[Mathf.Max(i - 1, 0)];
            tangent = tangent.normalized;
            normal.x = tangent.y;
            normal.y = -tangent.x;
            normal *= GetWidth(nLength);

            float intensity = 0;
            if (nLength >= k_curveFadeStart)
            {
                intensity = Mathf.Sin(shape.offset + nLength * shape.frequency) * shape.scale;
                if (nLength < (k_curveFadeStart + k_curveFadeLength))
                {
                    float f = (float)(nLength - k_curveFadeStart) / k_curveFadeLength;
                    intensity *= f;
                }
            }

            intensity += 1.0f;
            
            Vector3 newVertex = (Vector3)(m_drawingPoints[i] - vertStart + normal * intensity);
            Vector3 delta = (Vector3)(-normal * 0.5f);
            
            newVertex.z = t;
            
            for (int vert = 0; vert < k_sliceCrossDivisions; ++vert)
            {
                m_meshVertices[vertexIndex++] = newVertex;
                newVertex += delta;
            }
        }
    }

    public void ApplyRootClippers()
    {
        if(Root != null && Root.Head != null && Segments.Count > 1)
        {
            float divergence = Root.HairSide * Root.Head.InnerRootClipperDivergence;
            Vector2 clipperCenter = (Vector2)Root.Head.GetRotatedUnscaledLocalInnerRootClipperOrigin(divergence);
            Vector2 outerClipperCenter = (Vector2)Root.Head.GetRotatedUnscaledLocalOuterRootClipperOrigin();

            Vector2 rootPos = (Vector2)(Root.transform.position - Root.Head.transform.position) * Root.Head.WorldToHairSpace;
            Vector2 normal = Segments[1].Pos - Segments[0].Pos;
            Vector2 rootOriginOffset = rootPos - clipperCenter;
            float offsetDot = Vector2.Dot(normal.normalized, rootOriginOffset.normalized);

            Vector2 outerRootOriginOffset = rootPos - outerClipperCenter;
            float offsetDotOuter = Vector2.Dot(normal.normalized, outerRootOriginOffset.normalized);

            Vector2 divergingClipperCenter = Vector2.zero;
            if(Root.Head.InnerRootClipperDivergence != 0)
            {
                Vector2 oppositeDivergingClipperCenter = (Vector2)Root.Head.GetRotatedUnscaledLocalInnerRootClipperOrigin(-divergence);
                divergingClipperCenter = rootPos - oppositeDivergingClipperCenter;
            }
            
            float innerRadius = Mathf.Clamp01(offsetDot * 5) * Root.Head.GetInnerRootClipperRadius();
            float outerRadius = ((1.5f - (Mathf.Clamp01(-offsetDotOuter * 4))*0.5f) * Root.Head.GetOuterRootClipperRadius());
            
            int rootMeshIndex = 0;
            float rootUVBlend = 1.0f;
            for (int j = 0; j < k_numRootSlices; j++)
            {
                if((int)Type == (int)StrandType.FRONT) // clip back from front
                {
                    ConstrainRootsWithSphere(-rootOriginOffset, innerRadius, Root.Head.InnerRootClipperScale, Root.Head.InnerRootClipperScaleInv, true, 0 + rootMeshIndex, k_sliceCrossDivisions + rootMeshIndex, k_sliceCrossDivisions, rootUVBlend);
                    if (Root.Head.InnerRootClipperDivergence != 0)
                    {
                        ConstrainRootsWithSphere(-divergingClipperCenter, innerRadius, Root.Head.InnerRootClipperScale, Root.Head.InnerRootClipperScaleInv, true, 0 + rootMeshIndex, k_sliceCrossDivisions + rootMeshIndex, k_sliceCrossDivisions, rootUVBlend);
                    }
                }

                ConstrainRootsWithSphere(-outerRootOriginOffset, outerRadius, Root.Head.OuterRootClipperScale, Root.Head.OuterRootClipperScaleInv, false, 0 + rootMeshIndex, k_sliceCrossDivisions + rootMeshIndex, k_sliceCrossDivisions, rootUVBlend);

                rootUVBlend -= k_idealSliceLength;
                rootMeshIndex += k_sliceCrossDivisions;
            }
        }

    }

    public void CalculateMeshColors()
    {
        if (SegmentCount < 2)
        {
            return;
        }

        Color white = new Color(1, 1, 1, 1);
        Color black = new Color(0.6f, 0.6f, 0.6f, 1);
        int segmentIndex = 0;
        float nFactor = 1.0f / m_currentMeshSlices;
        int meshIndex = 0;
        for (int i = 0; i <= m_currentMeshSlices; i++)
        {
            float n = i * nFactor;
            float nLength = n * Length;
            if (m_segments[segmentIndex].StrandLength + m_segments[segmentIndex].Length < nLength)
            {
                segmentIndex = Mathf.Min(segmentIndex + 1, m_segments.Count - 2);
            }

            Color c0 = UnityEngine.Color.LerpUnclamped (white, black, m_segments [segmentIndex].Wet);
            Color c1 = UnityEngine.Color.LerpUnclamped (white, black, m_segments [segmentIndex + 1].Wet);
			Color newColor = UnityEngine.Color.LerpUnclamped(c0, c1, (nLength - m_segments[segmentIndex].StrandLength) / m_segments[segmentIndex].Length);

			for (int dim = k_sliceCrossDivisions, xdim = 0; xdim < dim; xdim++)
			{
				m_meshColors [meshIndex++] = newColor;
			}
        }
    }
	
    public void CalculateMeshTriangles()
    {
        int numCurrentVertices = 0;
        int numCurrentTris = 0;
        int previousIndicesSize = m_meshTriangles.Count;
        int indicesSize = m_currentMeshSlices * k_sliceQuadCount * 6;
        if (previousIndicesSize == indicesSize) {
            return;
        }

        m_meshTriangles.Clear();

        numCurrentTris = 0;
        numCurrentVertices = 0;
        while (numCurrentTris < indicesSize)
        {
            for (int dim = k_sliceQuadCount, xdim = 0; xdim < dim; xdim++)
            {
                m_meshTriangles.Add(numCurrentVertices);
                m_meshTriangles.Add(numCurrentVertices + 1);
                m_meshTriangles.Add(numCurrentVertices + k_sliceCrossDivisions);
                m_meshTriangles.Add(numCurrentVertices + 1);
                m_meshTriangles.Add(numCurrentVertices + k_sliceCrossDivisions + 1);
                m_meshTriangles.Add(numCurrentVertices + k_sliceCrossDivisions);

                ++numCurrentVertices;
                numCurrentTris += 6;
            }
            ++numCurrentVertices;
        }
    }

    public void CalculateMeshUVs() {
        if (Length == 0)
            return;

        Rect uvs = StrandTex.CompositeRegion.UVs;

        float pixelPad = 1; 

        uvs.x += m_onePixelW * pixelPad;
        uvs.width -= m_onePixelW * pixelPad * 2;
        
        uvs.y += m_onePixelH * pixelPad;
        uvs.height -= m_onePixelH * pixelPad * 2;
        
        int meshIndex = 0;

        float x0 = uvs.xMin;
        float x1 = uvs.xMax;
        float xInc;
		float y;

        xInc = (x1 - x0) * k_sliceCrossDivisionStep;
		float invLength = Length + m_preRootGeometryLengthScaled;
		float normalised = Length / invLength;

        for (int i = 0; i <= m_currentMeshSlices; i++) {
            float x = x0;
			y = uvs.yMin + (invLength - (m_drawingPointDistance [i] + m_preRootGeometryLengthScaled)) * normalised * m_invMaxLength * uvs.height;
            for (int j = 0; j < k_sliceCrossDivisions; ++j) {
                m_meshUVs [meshIndex].x = x;
                m_meshUVs [meshIndex++].y = y;
                x += xInc;
            }
        }
    }

    public void ConstrainRootsWithSphere(Vector2 in_origin, float in_radius, Vector2 in_scale, Vector2 in_invScale, bool in_outside, int in_index, int in_directionIndex, int in_count, float in_weight = 1, bool in_changeUVs = true)
    {

        for (int i = 0; i < in_count; i++)
        {
            Vector2 inPos = (Vector2)m_meshVertices[in_index + i] - in_origin;
            inPos.Scale(in_invScale);
            if ((in_outside && inPos.magnitude >= in_radius) || (!in_outside && inPos.magnitude <= in_radius))
            {
                continue;
            }

            Vector2 endPos = (Vector2)m_meshVertices[in_directionIndex + i] - in_origin;
            endPos.Scale(in_invScale);

            Vector2 dif = endPos - inPos;
            float difMag = dif.magnitude;
            Vector2 intersection1;
            Vector2 intersection2;
            float r = in_radius;

            int intersections = FindLineCircleIntersections(Vector2.zero, r, endPos, inPos,
                out intersection1, out intersection2, float.MinValue, float.MaxValue);
            if (intersections == 1)
            {
                intersection1.Scale(in_scale);
                intersection1 += in_origin;
                m_meshVertices[in_index + i] = Vector3.Lerp(m_meshVertices[in_index + i], intersection1, in_weight);
            }

            if (intersections == 2)
            {
                intersection1.Scale(in_scale);
                intersection1 += in_origin;
                intersection2.Scale(in_scale);
                intersection2 += in_origin;
                Vector2 checkV = (in_outside ? m_meshVertices[in_directionIndex + i] : m_meshVertices[in_index + i]);
                Vector2 intersection = (intersection1 - checkV).sqrMagnitude < (intersection2 - checkV).sqrMagnitude ? intersection1 : intersection2;
                m_meshVertices[in_index + i] = Vector3.Lerp(m_meshVertices[in_index + i], intersection, in_weight);
            }
            else
            {
                intersection1 = inPos.normalized * in_radius;
                intersection1.Scale(in_scale);
                m_meshVertices[in_index + i] = Vector3.Lerp(m_meshVertices[in_index + i], in_origin + intersection1, in_weight);
            }
            if (in_changeUVs)
            {
                float newMag = (m_meshVertices[in_directionIndex + i] - m_meshVertices[in_index + i]).magnitude;
                float ratio = difMag > 0 ? newMag / difMag : 1.0f;
                m_meshUVs[in_index + i] = Vector2.Lerp(m_meshUVs[in_directionIndex + i], m_meshUVs[in_index + i], ratio);
            }
        }
    }

#endregion
	
    #region Serialization

    public class Data
    {
        public int Layer;

        public List<HairSegment.Data> Segments;
        public HairTextureSet.Strand.Data StrandTex;
        public float[] PegAngles;
        public float[] FlexAngles;
        public bool RestingOnPeg;
    }

	public HairStrand.Data CreateData() {
		Data data = new Data();

        data.Layer = Layer;

		data.StrandTex = StrandTex.CreateData();

		data.Segments = new List<HairSegment.Data>();
		for(int i = 0; i < m_segments.Count; i++) {
			data.Segments.Add(m_segments[i].CreateData());
		}

		data.PegAngles = PegAngles != null ? (float[])PegAngles.Clone() : null;
        data.FlexAngles = FlexAngles != null ? (float[])FlexAngles.Clone() : null;
        data.RestingOnPeg = RestingOnPeg;

		return data;
	}
	
	public bool ApplyData(HairStrand.Data in_data) {

        Layer = in_data.Layer;
        StrandTex.ApplyData(in_data.StrandTex);
        
        PegAngles = in_data.PegAngles != null ? (float[])in_data.PegAngles.Clone() : null;
        FlexAngles = in_data.FlexAngles != null ? (float[])in_data.FlexAngles.Clone() : null;
        RestingOnPeg = in_data.RestingOnPeg;

        return true;
	}

    #endregion

    /// <summary>
    /// Intersects the line p1 + t (p2 - p1), for t in [in_tMin, in_tMax], with the circle of
    /// radius in_radius about in_centre. Returns the number of points found (0 to 2); the nearer
    /// to p1 comes first.
    /// </summary>
    private static int FindLineCircleIntersections(Vector2 in_centre, float in_radius, Vector2 in_p1, Vector2 in_p2,
        out Vector2 out_intersection1, out Vector2 out_intersection2, float in_tMin, float in_tMax)
    {
        out_intersection1 = Vector2.zero;
        out_intersection2 = Vector2.zero;

        Vector2 d = in_p2 - in_p1;
        Vector2 f = in_p1 - in_centre;
        float a = Vector2.Dot(d, d);
        float b = 2f * Vector2.Dot(f, d);
        float c = Vector2.Dot(f, f) - in_radius * in_radius;
        float discriminant = b * b - 4f * a * c;
        if (a == 0f || discriminant < 0f)
        {
            return 0;
        }

        float root = Mathf.Sqrt(discriminant);
        float t1 = (-b - root) / (2f * a);
        float t2 = (-b + root) / (2f * a);
        int count = 0;
        if (t1 >= in_tMin && t1 <= in_tMax)
        {
            out_intersection1 = in_p1 + t1 * d;
            count++;
        }
        if (discriminant > 0f && t2 >= in_tMin && t2 <= in_tMax)
        {
            if (count == 0)
            {
                out_intersection1 = in_p1 + t2 * d;
            }
            else
            {
                out_intersection2 = in_p1 + t2 * d;
            }
            count++;
        }
        return count;
    }

	#region Debug

    public void DrawGizmos() {
        for (int s = 0; s < SegmentCount; s++) {
            m_segments[s].DrawGizmos();
        }
    }
	
	#endregion
}
