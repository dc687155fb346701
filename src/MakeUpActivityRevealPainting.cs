/*
 * Reveals a selected palette's images onto a pair of make-up regions wherever the user drags.
 * Selecting a palette loads its slot images into the read regions; the eraser instead loads the
 * configured erase palette, or clears the read regions to transparent when none is set. On each
 * drag step the touch is mapped into each region's UV space through that region's bone. The same
 * clipped brush rectangle is then prepared in the read, saving and display regions, and the read
 * pixels are brushed into both saving and display. Paired analytics events, the tool sound and
 * validation score follow each stretch of dragging.
 */
using System;
using LordeRix;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class MakeUpActivityRevealPainting : IMakeUpActivity
{
	private const string k_tempTextureReferenceLabel = "MakeUpActivityRevealPainting";

	private TextureRegion[] m_savingRegions = new TextureRegion[2];

	private TextureRegion[] m_readRegions = new TextureRegion[2];

	private TextureRegion[] m_displayRegions = new TextureRegion[2];

	private TextureRegion.Brush m_brush;

	private CustomisableTexture m_readTexture;

	private Spine.Bone[] m_bones = new Spine.Bone[2];

	private Transform m_skeletonTransform;

	private float m_skeletonScale = 1f;

	private CharacterAnimationController m_animController;

	private MakeUpActivityType m_supportedActivity;

	private bool m_isItemSelected;

	private string m_rewardId;

	private string[][] m_animationSectionNames;

	/// <summary>
	/// When this is null, choosing the eraser clears the read regions instead of loading a palette.
	/// </summary>
	private string m_erasePaletteName;

	private bool m_shouldTrackUsageMetrics;

	private bool m_trackingUsageForMetrics;

	private string m_selectedPaletteName;

	private LockBank.LockType m_lockedByType;

	private ActivityValidationService m_validationService;

	private Vector2 m_prevTouch;

	private Vector2 m_currentTouch;

	private int m_audioInstanceIDPaint = int.MinValue;

	public MakeUpActivityRevealPainting(CharacterAvatar avatar, MakeUpActivityType supportedActivity, CharacterMakeUp.Regions[] textureRegions, string[] eyeSlots, TextureRegion.Brush brush, string rewardId, string[][] animationSectionNames, string erasePaletteName, bool shouldTrackUsageMetrics)
	{
		m_supportedActivity = supportedActivity;
		m_skeletonScale = avatar.SkeletonAnim.SkeletonDataAsset.scale;
		m_skeletonTransform = avatar.SkeletonAnim.transform;
		m_animController = avatar.AnimController;
		m_erasePaletteName = erasePaletteName;
		m_animationSectionNames = animationSectionNames;
		m_rewardId = rewardId;
		m_shouldTrackUsageMetrics = shouldTrackUsageMetrics;
		// textureRegions and eyeSlots must each have at least two entries.
		for (int i = 0; i < 2; i++)
		{
			m_readRegions[i] = avatar.MakeUp.GetReadRegion1(textureRegions[i]);
			m_savingRegions[i] = avatar.MakeUp.GetSavingRegion(textureRegions[i]);
			m_displayRegions[i] = avatar.MakeUp.GetDisplayRegion(textureRegions[i]);
			m_bones[i] = avatar.SkeletonAnim.Skeleton.FindSlot(eyeSlots[i]).Bone;
		}
		m_brush = brush;
	}

	public bool SupportsActivityType(MakeUpActivityType type)
	{
		return type == m_supportedActivity;
	}

	public void OnStart()
	{
		m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
	}

	public void OnInputDown(Vector2 screenPos)
	{
		m_currentTouch = Camera.main.ScreenToWorldPoint(screenPos);
		m_prevTouch = m_currentTouch;
		// A non-empty section list must hold four groups: groups 0 and 1 play on press and groups
		// 2 and 3 on release.
		if (m_animationSectionNames.Length > 0)
		{
			m_animController.PlayAnimation(m_animationSectionNames[0][UnityEngine.Random.Range(0, m_animationSectionNames[0].Length)], 1, false, false, 0f);
			m_animController.PlayAnimation(m_animationSectionNames[1][UnityEngine.Random.Range(0, m_animationSectionNames[1].Length)], 1, true, true, 0f);
		}
		if (m_shouldTrackUsageMetrics && !m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = true;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPaletteName;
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
		if (m_audioInstanceIDPaint != int.MinValue)
		{
			GlobalDirector.Service<AudioService>().StopSound(m_audioInstanceIDPaint);
			m_audioInstanceIDPaint = int.MinValue;
		}
		TutorialBank.GetInstance().ProcessMessage("MakeUpPaintingDragEnd");
	}

	public void OnItemSelected(string selectedPalette, LockBank.LockType lockedByType, bool automaticSelection)
	{
		// Usage of the previous palette is closed first, while m_selectedPaletteName still holds
		// its name.
		if (m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = false;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPaletteName;
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), metricSubtaskName);
		}
		m_isItemSelected = true;
		if (selectedPalette != "Eraser")
		{
			LoadPalette(selectedPalette);
		}
		else if (m_erasePaletteName != null)
		{
			LoadPalette(m_erasePaletteName);
		}
		else
		{
			for (int i = 0; i < m_readRegions.Length; i++)
			{
				// Clearing to transparent means later strokes copy transparent pixels into saving
				// and display, which erases them.
				m_readRegions[i].BlitColourToFullRegion(Color.clear);
			}
		}
		// The name is stored as selected, so an eraser pick is recorded as "Eraser" even when the
		// erase palette was loaded.
		m_selectedPaletteName = selectedPalette;
		m_lockedByType = lockedByType;
		if (!automaticSelection)
		{
			TutorialBank.GetInstance().ProcessMessage("ItemSelected_" + m_supportedActivity.ToString().ToLowerInvariant() + "_" + selectedPalette);
		}
	}

	/// <summary>
	/// Slot images fill the read regions in enumeration order, with the first going into region 0
	/// and the second into region 1; each image is resampled to its region's size first, and all
	/// references are released after blitting.
	/// </summary>
	private void LoadPalette(string selectedPalette)
	{
		MakeUpData makeUpData = MakeUpBank.GetInstance().MakeUp[selectedPalette];
		CustomisableTextureService service = GlobalDirector.Service<CustomisableTextureService>();
		System.Collections.Generic.Dictionary<string, MakeUpData.Slot>.ValueCollection values = makeUpData.Slots.Values;
		CustomisableTexture[] slotTextures = new CustomisableTexture[values.Count];
		int slotIndex = 0;
		foreach (MakeUpData.Slot slot in values)
		{
			slotTextures[slotIndex] = service.CreateOrLoadCustomisableTexture("MakeUpActivityRevealPainting", slot.Image, slot.Image + ".bytes", null, CustomisableTexture.AccessType.READ_WRITE);
			if (m_readRegions[slotIndex].w != slotTextures[slotIndex].w || m_readRegions[slotIndex].h != slotTextures[slotIndex].h)
			{
				slotTextures[slotIndex].ResampleTextureWithSize(m_readRegions[slotIndex].w, m_readRegions[slotIndex].h, null);
			}
			slotIndex++;
		}
		for (int i = 0; i < slotTextures.Length; i++)
		{
			m_readRegions[i].DiscardWorkArray();
			m_readRegions[i].BlitTextureToFullRegion(slotTextures[i].texture);
		}
		for (int j = 0; j < slotTextures.Length; j++)
		{
			service.RemoveTextureReference(slotTextures[j], "MakeUpActivityRevealPainting");
		}
	}

	public void OnUpdate()
	{
	}

	public void OnInputDragged(Vector2 screenPosition)
	{
		if (!m_isItemSelected)
		{
			return;
		}
		m_prevTouch = m_currentTouch;
		m_currentTouch = Camera.main.ScreenToWorldPoint(screenPosition);
		for (int i = 0; i < m_savingRegions.Length; i++)
		{
			// UV mapping uses the saving region's size, while each setup call below computes its
			// rectangle from its own region's size.
			if (!SpineUtils.TryConvertScreenToUVSpace(m_bones[i], screenPosition, m_skeletonTransform, m_savingRegions[i].w, m_savingRegions[i].h, m_skeletonScale, out var uvPos))
			{
				continue;
			}
			int brushHalfWidth = m_brush.w >> 1;
			int brushHalfHeight = m_brush.h >> 1;
			SetupWorkRegion(uvPos, m_readRegions[i], brushHalfWidth, brushHalfHeight, out var out_brushX, out var out_brushY);
			// Each call prepares its own region; the offsets kept for brushing are the ones from
			// the last call, on the display region.
			SetupWorkRegion(uvPos, m_savingRegions[i], brushHalfWidth, brushHalfHeight, out out_brushX, out out_brushY);
			SetupWorkRegion(uvPos, m_displayRegions[i], brushHalfWidth, brushHalfHeight, out out_brushX, out out_brushY);
			m_savingRegions[i].ArrayBrush(m_readRegions[i], m_brush, out_brushX, out_brushY);
			m_displayRegions[i].ArrayBrush(m_readRegions[i], m_brush, out_brushX, out_brushY);
			// The read work array is dropped rather than pushed, because the read region serves
			// only as the reveal source.
			m_readRegions[i].DiscardWorkArray();
			m_savingRegions[i].PushWorkArray();
			m_displayRegions[i].PushWorkArray();
			if (m_audioInstanceIDPaint == int.MinValue)
			{
				m_audioInstanceIDPaint = GlobalDirector.Service<AudioService>().Play2DSound("SFX_Tool_Use_" + m_supportedActivity.ToString());
			}
			if (m_rewardId != null)
			{
				// This sits inside the region loop, so a step that paints both regions adds its
				// distance twice.
				m_validationService.AddScoreToSubTask((m_currentTouch - m_prevTouch).magnitude, m_rewardId, m_currentTouch);
			}
		}
	}

	/// <summary>
	/// This works like a clipped brush rectangle but also prepares the region. With uv (0.5, 0.02),
	/// a 256x256 region and half sizes of 16, it prepares x 112 to 144 and y 0 to 21, with offsets
	/// 0 and -11. FloorToInt sends a slightly negative centre such as -0.256 to -1.
	/// </summary>
	private static void SetupWorkRegion(Vector2 uvPos, TextureRegion region, int brushHalfWidth, int brushHalfHeight, out int out_brushX, out int out_brushY)
	{
		int centreX = Mathf.FloorToInt(uvPos.x * region.w);
		int xmin = centreX - brushHalfWidth;
		int xmax = centreX + brushHalfWidth;
		int centreY = Mathf.FloorToInt(uvPos.y * region.h);
		int ymin = centreY - brushHalfHeight;
		int ymax = centreY + brushHalfHeight;
		int clampedXMin = Mathf.Max(xmin, 0);
		int clampedXMax = Mathf.Min(xmax, region.w);
		int clampedYMin = Mathf.Max(ymin, 0);
		int clampedYMax = Mathf.Min(ymax, region.h);
		region.PrepareWorkRegion(clampedXMin, clampedYMin, clampedXMax - clampedXMin, clampedYMax - clampedYMin);
		out_brushX = xmin - clampedXMin;
		out_brushY = ymin - clampedYMin;
	}

	public void OnStop()
	{
		// Only saving and display work arrays are discarded here, because read work arrays are
		// already discarded after every drag step.
		for (int i = 0; i < m_savingRegions.Length; i++)
		{
			m_savingRegions[i].DiscardWorkArray();
			m_displayRegions[i].DiscardWorkArray();
		}
		if (m_trackingUsageForMetrics)
		{
			m_trackingUsageForMetrics = false;
			string metricSubtaskName = m_supportedActivity.ToString() + "_" + m_selectedPaletteName;
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), metricSubtaskName);
		}
		// Selection is cleared so drags are ignored until a palette is selected again.
		m_isItemSelected = false;
	}
}
