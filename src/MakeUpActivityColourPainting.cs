/*
 * Paints a colour gradient onto a left and right pair of avatar texture regions as the user drags.
 * The constructor loads each region's pattern texture into a luminance region. Each drag maps the
 * touch into every region's UV space, clips a brush square to the region, and Paint turns
 * luminance into gradient colour in the saving region, then copies it into the display region.
 * Strokes also play section animations, a looping tool sound and validation scoring. Analytics
 * start and completion events bracket each use. OnStart must run before dragging, because it
 * fetches the validation service used for scoring.
 */
using UnityEngine;
using LordeRix;

public class MakeUpActivityColourPainting : IMakeUpActivity
{
    /// <summary>
    /// Label under which the pattern texture is briefly referenced, then released right after
    /// blitting.
    /// </summary>
    private const string k_tempTextureReferenceLabel = "MakeUpActivityColourPainting";

    private TextureRegion.Brush m_brush;
    /// <summary>
    /// Each array holds one entry per side, index 0 and 1. The constructor reads the first two
    /// entries of textureRegions and slots, so both need at least two.
    /// </summary>
    private TextureRegion[] m_savingRegions = new TextureRegion[2];
    private TextureRegion[] m_luminanceRegions = new TextureRegion[2];
    private TextureRegion[] m_displayRegions = new TextureRegion[2];
    private Spine.Bone[] m_bones = new Spine.Bone[2];

    private Transform m_skeletonTransform = null;
    private float m_skeletonScale = 1.0f;

    /// <summary>
    /// int.MinValue means no paint sound is playing. A real instance ID is stored while a stroke is
    /// painting.
    /// </summary>
    private int m_audioInstanceIDPaint = int.MinValue;

    private Color[] m_colours;
    private string m_erasePaletteName;
    private MakeUpActivityType m_supportedActivity;
    private CharacterAnimationController m_animController;
    private string m_rewardId;
    private string[][] m_animationSectionNames;

    private bool m_shouldTrackUsageMetrics; // This is used to determine if this instance of this activity should track it's usage for metrics.
    private bool m_trackingUsageForMetrics; // This is an internal flag that is set after OnStart and reset after OnStop to track usage, used in conjunction with shouldTrackUsageMetrics.
    private string m_selectedColourGradientName; // Name of the selected colour gradient, used in metrics
    private LockBank.LockType m_lockedByType; // Is the item selected default, by a new product or by an event

    private Vector2 m_prevTouch = new Vector2();
    private Vector2 m_currentTouch = new Vector2();

    private ActivityValidationService m_validationService;

    public MakeUpActivityColourPainting(CharacterAvatar avatar, MakeUpActivityType supportedActivity, CharacterMakeUp.Regions[] textureRegions, string[] slots, TextureRegion.Brush brush, string rewardId, string[][] animationSectionNames, string erasePaletteName, bool shouldTrackUsageMetrics)
    {
        m_supportedActivity = supportedActivity;
        // The skeleton data scale and transform are cached for the screen-to-UV conversion done on
        // every drag.
        m_skeletonScale = avatar.SkeletonAnim.SkeletonDataAsset.scale;
        m_skeletonTransform = avatar.SkeletonAnim.transform;
        m_animController = avatar.AnimController;
        m_animationSectionNames = animationSectionNames;
        m_shouldTrackUsageMetrics = shouldTrackUsageMetrics;

        for (int i = 0; i < 2; ++i) {
            m_luminanceRegions[i] = avatar.MakeUp.GetReadRegion1(textureRegions[i]);
            m_savingRegions[i] = avatar.MakeUp.GetSavingRegion(textureRegions[i]);
            m_displayRegions[i] = avatar.MakeUp.GetDisplayRegion(textureRegions[i]);

            // The slot's bone anchors UV conversion for its region, so every named slot must exist
            // in the skeleton.
            m_bones[i] = avatar.SkeletonAnim.Skeleton.FindSlot(slots[i]).Bone;

            { // restore saved up into read up
                string sourcePath = CharacterMakeUp.GetPatternPath(textureRegions[i], CharacterUtils.CharacterToName(avatar.Char.Char));
                CustomisableTextureService customTexService = GlobalDirector.Service<CustomisableTextureService>();
                CustomisableTexture sourceTex = customTexService.CreateOrLoadCustomisableTexture(
                    k_tempTextureReferenceLabel,
                    sourcePath, sourcePath, null,
                    CustomisableTexture.AccessType.READ_WRITE);

                // Resampling makes the pattern exactly match the region, so the full-region blit
                // covers it one to one.
                if (m_luminanceRegions[i].w != sourceTex.w || m_luminanceRegions[i].h != sourceTex.h) {
                    sourceTex.ResampleTextureWithSize(m_luminanceRegions[i].w, m_luminanceRegions[i].h);
                }

                m_luminanceRegions[i].BlitTextureToFullRegion(sourceTex.texture);
                customTexService.RemoveTextureReference(sourceTex, k_tempTextureReferenceLabel);
            }
        }

        m_brush = brush;
        m_rewardId = rewardId;
        m_erasePaletteName = erasePaletteName;
    }

    public bool SupportsActivityType(MakeUpActivityType type)
    {
        return type == m_supportedActivity;
    }

    public void OnStart()
    {
        m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnItemSelected(string selectedColourGradient, LockBank.LockType lockedByType, bool automaticSelection)
    {
        // Changing the item ends any tracked use. Completion is logged with the previous gradient
        // name and lock type, because those fields are only overwritten further down.
        if (m_trackingUsageForMetrics)
        {
            m_trackingUsageForMetrics = false;
            string colourGradient = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
            AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
            analytics.LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), colourGradient);
        }

        // The "Eraser" id paints with the erase palette given to the constructor, which brings the
        // region back to that palette's colours.
        if (selectedColourGradient != "Eraser")
        {
            ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(selectedColourGradient);
            // An unknown gradient id returns early, leaving the previous colours, name and lock
            // type in place.
            if (gradient == null) return;
            m_colours = gradient.Colors;
        }
        else
        {
            ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(m_erasePaletteName);
            m_colours = gradient.Colors;
        }

        m_selectedColourGradientName = selectedColourGradient;
        m_lockedByType = lockedByType;

        if (!automaticSelection)
        {
            // Sent only for user picks. For example, choosing gradient "Red" in the EYEBROWS
            // activity sends "ItemSelected_eyebrows_Red".
            TutorialBank.GetInstance().ProcessMessage("ItemSelected_" + m_supportedActivity.ToString().ToLowerInvariant() + "_" + selectedColourGradient);
        }
    }

    public void OnUpdate() { }

    public void OnInputDown(Vector2 screenPos) {
        // Both touch points start at the press position, so the first drag measures distance from
        // here.
        m_prevTouch = Camera.main.ScreenToWorldPoint(screenPos);
        m_currentTouch = m_prevTouch;

        // An empty section list turns animations off. Otherwise one random name from row 0 and one
        // from row 1 are played.
        if (m_animationSectionNames.Length > 0) {
            m_animController.PlayAnimation(m_animationSectionNames[0][UnityEngine.Random.Range(0, m_animationSectionNames[0].Length)], 1, false, false);
            m_animController.PlayAnimation(m_animationSectionNames[1][UnityEngine.Random.Range(0, m_animationSectionNames[1].Length)], 1, true, true, 0f);
        }

        // Tool_Start is logged once per tracked use. The flag is cleared only when another item is
        // selected or when OnStop runs.
        if (m_shouldTrackUsageMetrics && !m_trackingUsageForMetrics)
        {
            m_trackingUsageForMetrics = true;
            string colourGradient = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
            AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
            analytics.LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Tool_Start", LockBank.GetLockTypeMetricsFormat(m_lockedByType), colourGradient);
        }

        TutorialBank.GetInstance().ProcessMessage("MakeUpPaintingDragStart");
    }

    public void OnInputUp() {
        if (m_animationSectionNames.Length > 0) {
            m_animController.PlayAnimation(m_animationSectionNames[2][UnityEngine.Random.Range(0, m_animationSectionNames[2].Length)], 1, false, false);
            // Plays a random name from row 2, then one from row 3, which is given a 2f argument.
            // The section list therefore needs four rows whenever it is non-empty.
            m_animController.PlayAnimation(m_animationSectionNames[3][UnityEngine.Random.Range(0, m_animationSectionNames[3].Length)], 1, false, true, 2f);
        }

        // Stops the sound begun by the first painted drag of this stroke and resets the sentinel
        // for the next stroke.
        if (m_audioInstanceIDPaint != int.MinValue) {
            AudioService audioService = GlobalDirector.Service<AudioService>();
            audioService.StopSound(m_audioInstanceIDPaint);
            m_audioInstanceIDPaint = int.MinValue;
        }
        TutorialBank.GetInstance().ProcessMessage("MakeUpPaintingDragEnd");
    }

    public void OnInputDragged(Vector2 screenPosition)
    {
        // Dragging does nothing until a gradient has been selected, because m_colours stays null
        // until then.
        if (m_colours == null) return;

        m_prevTouch = m_currentTouch;
        m_currentTouch = Camera.main.ScreenToWorldPoint(screenPosition);

        for (int i = 0; i < m_savingRegions.Length; ++i) {
            Vector2 localUV;
            bool bUVSpace = SpineUtils.TryConvertScreenToUVSpace(
                m_bones[i], screenPosition,
                m_skeletonTransform,
                m_luminanceRegions[i].w, m_luminanceRegions[i].h, m_skeletonScale,
                out localUV);
            // A region whose bone cannot map this screen position is skipped, while the other side
            // may still be painted.
            if (!bUVSpace) continue;

            // Half sizes come from a right shift. An 80-pixel brush gives 40, 64 gives 32, and an
            // odd 61 gives 30.
            int brushHalfW = m_brush.w >> 1;
            int brushHalfH = m_brush.h >> 1;

            int brushX, brushY, xmin, xmax, ymin, ymax;
            CalculateWorkRegion(localUV, m_luminanceRegions[i], brushHalfW, brushHalfH, out brushX, out brushY, out xmin, out ymin, out xmax, out ymax);
            Paint(i, m_colours, brushX, brushY, xmin, ymin, xmax - xmin, ymax - ymin);

            // The tool sound starts on the first successfully painted region of a stroke and keeps
            // playing until OnInputUp.
            if(m_audioInstanceIDPaint == int.MinValue) {
                AudioService audioService = GlobalDirector.Service<AudioService>();
                m_audioInstanceIDPaint = audioService.Play2DSound("SFX_Tool_Use_" + m_supportedActivity.ToString());
            }

            if (m_rewardId != null) {
                // Scores the world distance moved since the last drag. The call sits inside the
                // region loop, so it runs once for each region painted in this event.
                m_validationService.AddScoreToSubTask(
                    (m_currentTouch - m_prevTouch).magnitude,
                    m_rewardId,
                    m_currentTouch);
            }
        }
    }

    /// <summary>
    /// Example: UV (0.5, 0.02) in a 256x128 region with half size 32 gives centre (128, 2) and
    /// brush box x 96..160, y -30..34. Clipping gives y 0..34, and the brush offset becomes (0,
    /// -30). A negative offset marks the part of the brush that hangs off the texture edge.
    /// </summary>
    private static void CalculateWorkRegion(Vector2 uvPos, TextureRegion region, int brushHalfWidth, int brushHalfHeight,
        out int out_brushX, out int out_brushY, out int out_xmin, out int out_ymin, out int out_xmax, out int out_ymax) {
        // relative to texture
        int centerX = (int)(uvPos.x * region.w);
        int brushXmin = centerX - brushHalfWidth;
        int brushXmax = centerX + brushHalfWidth;

        int centerY = (int)(uvPos.y * region.h);
        int brushYmin = centerY - brushHalfHeight;
        int brushYmax = centerY + brushHalfHeight;

        // relative to texture, and bounded
        out_xmin = Mathf.Max(brushXmin, 0);
        out_xmax = Mathf.Min(brushXmax, region.w);

        out_ymin = Mathf.Max(brushYmin, 0);
        out_ymax = Mathf.Min(brushYmax, region.h);

        // brush coordinates relative to the work region
        out_brushX = brushXmin - out_xmin;
        out_brushY = brushYmin - out_ymin;
    }

    /// <summary>
    /// All three regions get the same work rectangle. The saving region receives the gradient
    /// mapped through the luminance and masked by the brush. The display region copies the saving
    /// result through the same brush. Only saving and display are pushed; luminance is read but not
    /// written.
    /// </summary>
    private void Paint(int regionIdx, Color[] colours, int brushX, int brushY, int x, int y, int w, int h) {
        m_luminanceRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
        m_savingRegions[regionIdx].PrepareWorkRegion(x, y, w, h);
        m_displayRegions[regionIdx].PrepareWorkRegion(x, y, w, h);

        m_savingRegions[regionIdx].ColorGradientBrushMasked(
            m_luminanceRegions[regionIdx],
            colours,
            m_brush, brushX, brushY);

        m_displayRegions[regionIdx].ArrayBrush(m_savingRegions[regionIdx], m_brush, brushX, brushY);

        m_savingRegions[regionIdx].PushWorkArray();
        m_displayRegions[regionIdx].PushWorkArray();
    }

    /// <summary>
    /// Fills a whole saving region with no brush. It loads and resamples the pattern, maps each
    /// pattern value through the gradient, and copies the result into the display region. The
    /// display y is flipped: with TexHeight 1024, y 100 and h 200, the blit row is 1024 - 100 - 200
    /// = 724.
    /// </summary>
    public static void InitFill(int regionIdx, string patternPath, Color[] gradientColour, TextureRegion patternR, TextureRegion savingR, TextureRegion displayR) {
        // restore saved up into read up
        CustomisableTextureService customTexService = GlobalDirector.Service<CustomisableTextureService>();
        CustomisableTexture sourceTex = customTexService.CreateOrLoadCustomisableTexture(
            k_tempTextureReferenceLabel,
            patternPath, patternPath, null,
            CustomisableTexture.AccessType.READ_WRITE);

        if (patternR.w != sourceTex.w || patternR.h != sourceTex.h) {
            sourceTex.ResampleTextureWithSize(patternR.w, patternR.h);
        }

        patternR.BlitTextureToFullRegion(sourceTex.texture);
        customTexService.RemoveTextureReference(sourceTex, k_tempTextureReferenceLabel);

        patternR.PrepareDefaultWorkRegion();
        savingR.PrepareDefaultWorkRegion();

        savingR.ColorIndexedFill(patternR, gradientColour);
        displayR.BlitArray(savingR.GetWorkArray(), displayR.x, displayR.TexHeight - displayR.y - displayR.h, displayR.w, displayR.h);

        savingR.PushWorkArray(true);
        // The pattern region's work array is dropped without a push, because only the saving and
        // display regions keep the result.
        patternR.DiscardWorkArray();
    }

    public void OnStop()
    {
        // Work arrays from all three regions of both sides are dropped, so each later Paint
        // prepares its work region again.
        for (int i = 0; i < m_displayRegions.Length; ++i) {
            m_displayRegions[i].DiscardWorkArray();
            m_savingRegions[i].DiscardWorkArray();
            m_luminanceRegions[i].DiscardWorkArray();
        }

        // Completes any use still being tracked, so every logged Tool_Start is followed by a
        // Tool_Completed once the activity stops.
        if (m_trackingUsageForMetrics)
        {
            m_trackingUsageForMetrics = false;
            string colourGradient = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
            AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
            analytics.LogEvent(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), colourGradient);
        }
    }
};
