/*
 * Paints a selected pattern onto a pair of make-up texture regions while the user drags over the
 * character. The constructor fills each luminance region from the character's pattern texture, and
 * selecting an item fills each pattern region from that item's slot images. On each drag step the
 * touch is mapped into each region's UV space through that region's bone, and a brush-sized
 * rectangle is clipped to the region. Paint then mixes luminance and pattern into the saving
 * region and copies the result into the display region. Paired start and completed analytics
 * events mark each stretch of use, and drag distance adds validation score when a reward id is
 * set.
 */
using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class MakeUpActivityPatternPainting : IMakeUpActivity
{
	/// <summary>
	/// Temporary texture references are taken and released under this label; the calls below pass
	/// the same text as a literal, so the two must stay equal.
	/// </summary>
	private const string k_tempTextureReferenceLabel = "MakeUpActivityPatternPainting";

	/// <summary>
	/// Each of the four region arrays holds one entry per index 0 and 1, matching the first two
	/// entries of the textureRegions and slots passed to the constructor.
	/// </summary>
	private TextureRegion[] m_savingRegions = new TextureRegion[2];

	private TextureRegion[] m_luminanceRegions = new TextureRegion[2];

	private TextureRegion[] m_patternRegions = new TextureRegion[2];

	private TextureRegion[] m_displayRegions = new TextureRegion[2];

	private TextureRegion.Brush m_brush;

	private Spine.Bone[] m_bones = new Spine.Bone[2];

	private Transform m_skeletonTransform;

	private MakeUpActivityType m_supportedActivity;

	/// <summary>
	/// Drag painting is ignored until a pattern has been selected, and OnStop clears this flag
	/// again.
	/// </summary>
	private bool m_itemSelected;

	private float m_skeletonScale = 1f;

	private CharacterAnimationController m_animController;

	private string m_rewardId;

	private string[][] m_animationSectionNames;

	private bool m_shouldTrackUsageMetrics;

	/// <summary>
	/// This is true between a logged Tool_Start and its matching Tool_Completed, so each stretch of
	/// use logs exactly one pair.
	/// </summary>
	private bool m_trackingUsageForMetrics;

	private string m_selectedPatternName;

	private LockBank.LockType m_lockedByType;

	private ActivityValidationService m_validationService;

	private Vector2 m_prevTouch;

	private Vector2 m_currentTouch;

	/// <summary>
	/// int.MinValue marks that no paint sound is playing.
	/// </summary>
	private int m_audioInstanceIDPaint = int.MinValue;

	public MakeUpActivityPatternPainting(CharacterAvatar avatar, MakeUpActivityType supportedActivity, CharacterMakeUp.Regions[] textureRegions, string[] slots, TextureRegion.Brush brush, string rewardId, string[][] animationSectionNames, bool shouldTrackUsageMetrics)
	{
		m_supportedActivity = supportedActivity;
		m_skeletonScale = avatar.SkeletonAnim.SkeletonDataAsset.scale;
		m_skeletonTransform = avatar.SkeletonAnim.transform;
		m_animController = avatar.AnimController;
		m_animationSectionNames = animationSectionNames;
		m_shouldTrackUsageMetrics = shouldTrackUsageMetrics;
		// Both arrays must have at least two entries.
		for (int i = 0; i < 2; i++)
		{
			m_luminanceRegions[i] = avatar.MakeUp.GetReadRegion1(textureRegions[i]);
			m_savingRegions[i] = avatar.MakeUp.GetSavingRegion(textureRegions[i]);
			m_displayRegions[i] = avatar.MakeUp.GetDisplayRegion(textureRegions[i]);
			m_patternRegions[i] = avatar.MakeUp.GetReadRegion2(textureRegions[i]);
			m_bones[i] = avatar.SkeletonAnim.Skeleton.FindSlot(slots[i]).Bone;
			string patternPath = CharacterMakeUp.GetPatternPath(textureRegions[i], CharacterUtils.CharacterToName(avatar.Char.Char));
			CustomisableTextureService service = GlobalDirector.Service<CustomisableTextureService>();
			CustomisableTexture customisableTexture = service.CreateOrLoadCustomisableTexture("MakeUpActivityPatternPainting", patternPath, patternPath, null, CustomisableTexture.AccessType.READ_WRITE);
			// The pattern texture is resampled to the region's size so the full-region blit maps
			// it pixel for pixel.
			if (m_luminanceRegions[i].w != customisableTexture.w || m_luminanceRegions[i].h != customisableTexture.h)
			{
				customisableTexture.ResampleTextureWithSize(m_luminanceRegions[i].w, m_luminanceRegions[i].h, null);
			}
			m_luminanceRegions[i].BlitTextureToFullRegion(customisableTexture.texture);
			// The reference is released once its pixels have been copied into the luminance
			// region.
			service.RemoveTextureReference(customisableTexture, "MakeUpActivityPatternPainting");
		}
		m_brush = brush;
		m_rewardId = rewardId;
	}

	public bool SupportsActivityType(MakeUpActivityType type)
	{
		return type == m_supportedActivity;
	}

	public void OnStart()
	{
		m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
	}

	public void OnItemSelected(string selectedPattern, LockBank.LockType lockedByType, bool automaticSelection)
	{
		// Usage of the previous pattern is closed first; m_selectedPatternName still holds the old
		// name here, so the completed event names the pattern that was in use.
		if (m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = false;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPatternName;
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), metricSubtaskName);
		}
		m_itemSelected = true;
		m_selectedPatternName = selectedPattern;
		m_lockedByType = lockedByType;
		MakeUpData makeUpData = MakeUpBank.GetInstance().MakeUp[selectedPattern];
		CustomisableTextureService service = GlobalDirector.Service<CustomisableTextureService>();
		// Slot enumeration order decides placement: the first slot image fills pattern region 0
		// and the second fills region 1.
		Dictionary<string, MakeUpData.Slot>.ValueCollection values = makeUpData.Slots.Values;
		CustomisableTexture[] slotTextures = new CustomisableTexture[values.Count];
		int slotIndex = 0;
		foreach (MakeUpData.Slot slot in values)
		{
			slotTextures[slotIndex] = service.CreateOrLoadCustomisableTexture("MakeUpActivityPatternPainting", slot.Image, slot.Image + ".bytes", null, CustomisableTexture.AccessType.READ_WRITE);
			if (m_patternRegions[slotIndex].w != slotTextures[slotIndex].w || m_patternRegions[slotIndex].h != slotTextures[slotIndex].h)
			{
				slotTextures[slotIndex].ResampleTextureWithSize(m_patternRegions[slotIndex].w, m_patternRegions[slotIndex].h, null);
			}
			slotIndex++;
		}
		// Any pending work array is dropped before the new image overwrites the whole pattern
		// region.
		for (int i = 0; i < slotTextures.Length; i++)
		{
			m_patternRegions[i].DiscardWorkArray();
			m_patternRegions[i].BlitTextureToFullRegion(slotTextures[i].texture);
		}
		for (int j = 0; j < slotTextures.Length; j++)
		{
			service.RemoveTextureReference(slotTextures[j], "MakeUpActivityPatternPainting");
		}
		if (!automaticSelection)
		{
			TutorialBank.GetInstance().ProcessMessage("ItemSelected_" + m_supportedActivity.ToString().ToLowerInvariant() + "_" + selectedPattern);
		}
	}

	public void OnUpdate()
	{
	}

	public void OnInputDown(Vector2 screenPos)
	{
		// Seeding the current touch with the press point makes the first drag step's score measure
		// distance from where the press began.
		m_currentTouch = Camera.main.ScreenToWorldPoint(screenPos);
		m_prevTouch = m_currentTouch;
		// A non-empty section list must hold at least four groups: groups 0 and 1 play on press
		// and groups 2 and 3 on release, each playing one entry picked at random, since the
		// integer Random.Range excludes its upper bound.
		if (m_animationSectionNames.Length > 0)
		{
			m_animController.PlayAnimation(m_animationSectionNames[0][UnityEngine.Random.Range(0, m_animationSectionNames[0].Length)], 1, false, false, 0f);
			m_animController.PlayAnimation(m_animationSectionNames[1][UnityEngine.Random.Range(0, m_animationSectionNames[1].Length)], 1, true, true, 0f);
		}
		// Tracking starts only if none is open, so repeated presses log one Tool_Start until
		// OnItemSelected or OnStop logs the completion.
		if (m_shouldTrackUsageMetrics && !m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = true;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPatternName;
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Start", LockBank.GetLockTypeMetricsFormat(m_lockedByType), metricSubtaskName);
		}
		TutorialBank.GetInstance().ProcessMessage("MakeUpPaintingDragStart");
	}

	public void OnInputUp()
	{
		if (m_animationSectionNames.Length > 0)
		{
			m_animController.PlayAnimation(m_animationSectionNames[2][UnityEngine.Random.Range(0, m_animationSectionNames[2].Length)], 1, false, false, 0f);
			m_animController.PlayAnimation(m_animationSectionNames[3][UnityEngine.Random.Range(0, m_animationSectionNames[3].Length)], 1, false, true, 2f);
		}
		// This stops the sound started on the first painted drag step.
		if (m_audioInstanceIDPaint != int.MinValue)
		{
			GlobalDirector.Service<AudioService>().StopSound(m_audioInstanceIDPaint);
			m_audioInstanceIDPaint = int.MinValue;
		}
		TutorialBank.GetInstance().ProcessMessage("MakeUpPaintingDragEnd");
	}

	public void OnInputDragged(Vector2 screenPosition)
	{
		if (!m_itemSelected)
		{
			return;
		}
		m_prevTouch = m_currentTouch;
		m_currentTouch = Camera.main.ScreenToWorldPoint(screenPosition);
		for (int i = 0; i < m_savingRegions.Length; i++)
		{
			// A region is skipped when the touch does not map into its UV space, so one drag step
			// may paint both regions, one, or none.
			if (!SpineUtils.TryConvertScreenToUVSpace(m_bones[i], screenPosition, m_skeletonTransform, m_luminanceRegions[i].w, m_luminanceRegions[i].h, m_skeletonScale, out var uvPos))
			{
				continue;
			}
			// Halving uses a right shift, so a 33-pixel brush gives 16 and the painted rectangle
			// spans 32 before clipping.
			int brushHalfWidth = m_brush.w >> 1;
			int brushHalfHeight = m_brush.h >> 1;
			CalculateWorkRegion(uvPos, m_luminanceRegions[i], brushHalfWidth, brushHalfHeight, out var out_brushX, out var out_brushY, out var out_xmin, out var out_ymin, out var out_xmax, out var out_ymax);
			Paint(i, out_brushX, out_brushY, out_xmin, out_ymin, out_xmax - out_xmin, out_ymax - out_ymin);
			// The tool sound starts on the first drag step that paints and keeps playing until
			// release.
			if (m_audioInstanceIDPaint == int.MinValue)
			{
				m_audioInstanceIDPaint = GlobalDirector.Service<AudioService>().Play2DSound("SFX_Tool_Use_" + m_supportedActivity.ToString());
			}
			if (m_rewardId != null)
			{
				// Score is added inside the region loop, so one drag step that paints both regions
				// adds its distance twice.
				m_validationService.AddScoreToSubTask((m_currentTouch - m_prevTouch).magnitude, m_rewardId, m_currentTouch);
			}
		}
	}

	/// <summary>
	/// This turns a UV point into a brush rectangle clipped to the region and gives the brush
	/// offset relative to that rectangle. For example, with uv (0.5, 0.02), a 256x256 region and
	/// half sizes of 16: centreX is 128, giving x 112 to 144 and brushX 0; centreY is 5, so ymin
	/// -11 clamps to 0, ymax is 21 and brushY is -11. The cast truncates toward zero, so a slightly
	/// negative uv such as -0.001 gives centre 0, not -1.
	/// </summary>
	private static void CalculateWorkRegion(Vector2 uvPos, TextureRegion region, int brushHalfWidth, int brushHalfHeight, out int out_brushX, out int out_brushY, out int out_xmin, out int out_ymin, out int out_xmax, out int out_ymax)
	{
		int centreX = (int)(uvPos.x * region.w);
		int unclampedXMin = centreX - brushHalfWidth;
		int unclampedXMax = centreX + brushHalfWidth;
		int centreY = (int)(uvPos.y * region.h);
		int unclampedYMin = centreY - brushHalfHeight;
		int unclampedYMax = centreY + brushHalfHeight;
		out_xmin = Mathf.Max(unclampedXMin, 0);
		out_xmax = Mathf.Min(unclampedXMax, region.w);
		out_ymin = Mathf.Max(unclampedYMin, 0);
		out_ymax = Mathf.Min(unclampedYMax, region.h);
		out_brushX = unclampedXMin - out_xmin;
		out_brushY = unclampedYMin - out_ymin;
	}

	/// <summary>
	/// All four regions prepare the same rectangle before any brushing takes place. The saving
	/// region is brushed first from luminance and pattern, then the display region copies the
	/// saving region's fresh work array, so display always shows the new result. Only saving and
	/// display are pushed back, because luminance and pattern serve only as sources here.
	/// </summary>
	private void Paint(int regionIdx, int brushX, int brushY, int x, int y, int w, int h)
	{
		m_luminanceRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
		m_patternRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
		m_savingRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
		m_displayRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
		m_savingRegions[regionIdx].PatternBrush(m_luminanceRegions[regionIdx], m_patternRegions[regionIdx], m_brush, brushX, brushY);
		m_displayRegions[regionIdx].ArrayBrush(m_savingRegions[regionIdx], m_brush, brushX, brushY);
		m_savingRegions[regionIdx].PushWorkArray();
		m_displayRegions[regionIdx].PushWorkArray();
	}

	/// <summary>
	/// Work arrays of all four regions are discarded and selection is cleared, so drags are ignored
	/// until the next selection; any open usage is then logged as completed.
	/// </summary>
	public void OnStop()
	{
		m_itemSelected = false;
		for (int i = 0; i < m_displayRegions.Length; i++)
		{
			m_displayRegions[i].DiscardWorkArray();
			m_savingRegions[i].DiscardWorkArray();
			m_luminanceRegions[i].DiscardWorkArray();
			m_patternRegions[i].DiscardWorkArray();
		}
		if (m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = false;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPatternName;
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), metricSubtaskName);
		}
	}
}
