/*
 * Drives the on-screen button for one hair tool. When the tool service reports this tool as active
 * or inactive, SetActive animates the button, its submenu and its background, logs analytics,
 * moves a shared sparkle effect onto the button, plays a sound and runs a Spine idle-then-float
 * animation. Update polls the local director each frame until the tool service exists, then
 * subscribes SetActive; OnDestroy unsubscribes. The sparkle object is static: the first Start that
 * finds none creates it, and all instances share it. Start also gives the tool's lock name to any
 * locked-button controllers among the children.
 */
using System.Collections;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIHairTool : MonoBehaviour
{
    /// <summary>
    /// Parameter names are hashed once so each SetBool call avoids a string lookup.
    /// </summary>
    private static readonly int k_paramToolActive = Animator.StringToHash("toolActive");
    private static readonly int k_paramSubMenuActive = Animator.StringToHash("subMenuActive");

    [SerializeField]
    protected HairTool.Tool hairTool;
    [SerializeField]
    protected Animator toolSubmenu;
    [SerializeField]
    protected Animator toolSubmenuBackground;

    private bool m_active;
    private Animator m_animator;
    private ToolService m_toolService;
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Static, so one sparkle object serves every UIHairTool; whichever button becomes active
    /// reparents it under its own animator.
    /// </summary>
    private static ParticleSystem m_sparkle;
    private static Transform m_sparkleTransform;
    private static GameObject m_sparkleGameObject;
    private Spine.Skeleton m_spineSkeleton;
	private Spine.AnimationState m_spineAnimation;

    private const string k_spineFloatingAniName = "float";
    private const string k_spineIdleAniName = "selected";

    // Values used to calculate the next start time for the floating animation after the idle animation has finished.
    [SerializeField]
    private float m_floatAnimationPaddingTimeMin = 1.0f;
    [SerializeField]
    private float m_floatAnimationPaddingTimeMax = 2.0f;

    public bool IsActive
    {
        get { return m_active; }
    }

    public HairTool.Tool Tool
    {
        get { return hairTool; }
    }

    // Called by observer event
    private void SetActive(HairTool.Tool in_type, bool in_active, UISelectionType selectionType)
    {
        // Every instance receives events for every tool, so events for a different tool are
        // ignored here.
        if (in_type != Tool) 
        {
            return;
        }

        // While active the button stops blocking raycasts, except for the BACKGROUND tool, which
        // keeps blocking them.
        if (m_canvasGroup != null)
            m_canvasGroup.blocksRaycasts = !in_active || hairTool == HairTool.Tool.BACKGROUND;

        m_animator.SetBool(k_paramToolActive, in_active);

        if (toolSubmenu != null)
        {
            toolSubmenu.SetBool(k_paramSubMenuActive, in_active);

            if (in_active)
            {
                // Only logged for tools with a submenu. The label joins the scene name and the
                // tool enum name; for example, scene Level1 with tool BACKGROUND gives
                // "Level1_BACKGROUND".
                GlobalDirector.Service<AnalyticsService>().LogEvent("RV_Decoration_Category_Open", (selectionType == UISelectionType.MANUAL) ? "Manually" : "Automatically",
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + in_type);
            }
        }

        if (toolSubmenuBackground != null)
        {
            toolSubmenuBackground.SetBool(k_paramSubMenuActive, in_active);
        }

        if (in_active)
        {
            // Parenting under this button's animator and resetting the local position and scale
            // puts the sparkle at the animator's origin at unit scale. SetAsLastSibling draws it
            // after the other children.
            m_sparkleTransform.parent = m_animator.gameObject.transform;
            m_sparkleTransform.SetAsLastSibling();
            m_sparkleTransform.localPosition = Vector3.zero;
            m_sparkleTransform.localScale = Vector3.one;

            // Play Sound FX
            GlobalDirector.Service<AudioService>().Play2DSound("SFX_Tool_Select_" + Tool, 0);
        }
        // Also runs on deactivation, hiding the shared sparkle wherever it is currently parented.
        m_sparkleGameObject.SetActive(in_active);

        if (m_spineAnimation != null)
        {
            if (in_active)
            {
                // Start idle animation.
                m_spineAnimation.SetAnimation(0, k_spineIdleAniName, false);
                // Complete fires when a track entry finishes and calls PlayDelayedFloatAnimation;
                // the deactivate branch removes this handler.
                m_spineAnimation.Complete += PlayDelayedFloatAnimation; // Subscribe to the idle animation end event.
            }
            else
            {
                // Unsubscribe
                m_spineAnimation.ClearTracks();
                m_spineAnimation.Complete -= PlayDelayedFloatAnimation;
                // Clearing the tracks and restoring the setup pose returns the skeleton to its
                // rest look.
                m_spineSkeleton.SetToSetupPose();
            }
        }

        // Stored last; PlayDelayedFloatAnimation reads this flag on later Complete events.
        m_active = in_active;
    }

    /// <summary>
    /// Leaves m_toolService unchanged when the local director is missing or not ready. Update
    /// ignores the return value and checks the field directly.
    /// </summary>
    private bool GetToolService()
    {
        LocalDirector instance = LocalDirector.GetInstance();

        if (instance != null && instance.IsReady())
        {
            m_toolService = instance.GetService<ToolService>();
        }

        return m_toolService != null;
    }

    private void PlayDelayedFloatAnimation(Spine.TrackEntry entry)
    {
        // While the handler stays subscribed, each Complete during the active state queues another
        // float on track 0. The delay is drawn between the min and max padding fields, 1 to 2
        // seconds with the defaults.
        if (m_active)    // Prevents the floating animation to start after the element is disabled.
        {
            float _StartDelay = Random.Range(m_floatAnimationPaddingTimeMin, m_floatAnimationPaddingTimeMax);

            // Queue the floating animation after a random delay
            m_spineAnimation.AddAnimation(0, k_spineFloatingAniName, false, _StartDelay);
        }
    }

    void OnDestroy()
    {
        // Whichever instance is destroyed first destroys the shared sparkle and clears all three
        // statics, so the next instance to run Start recreates it.
        if (m_sparkle != null)
        {
            Destroy(m_sparkleGameObject);
            m_sparkleGameObject = null;
            m_sparkleTransform = null;
            m_sparkle = null;
        }

        if (m_toolService != null)
        {
            m_toolService.OnToolUIActiveChanged -= SetActive;
        }
    }

    void Start()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_animator = GetComponentInChildren<Animator>();

        Spine.Unity.SkeletonGraphic _spineAnimator = GetComponentInChildren<Spine.Unity.SkeletonGraphic>();
        if(_spineAnimator)
        {
			m_spineAnimation = _spineAnimator.AnimationState;
			m_spineSkeleton = _spineAnimator.Skeleton;
        }

        // Both lock controllers get the same string as their lock name and as their item category.
        string lockName = HairTool.GetLockNameForTool(hairTool);
        FALockedButtonController clbc = GetComponentInChildren<FALockedButtonController>();
        if (clbc)
        {
            clbc.m_lockName = lockName;
            clbc.m_itemCategory = lockName;
        }

        UILockedButtonStatusController lbsc = GetComponentInChildren<UILockedButtonStatusController>();
        if (lbsc)
        {
            lbsc.SetLockName(lockName, lockName);
        }

        m_active = false;
        
        // Only a Start that finds no sparkle loads the prefab from Resources and instantiates it.
        // The copy stays inactive until a tool is activated.
        if (m_sparkle == null)
        {
            GameObject sparklePrefab = Resources.Load("Prefabs/Particles/ToolSparkle_Particle") as GameObject;
            m_sparkleGameObject = Instantiate(sparklePrefab);
            m_sparkleTransform = m_sparkleGameObject.transform;
            m_sparkleGameObject.name = "Sparkle";
            m_sparkleGameObject.SetActive(false);
            m_sparkle = m_sparkleGameObject.GetComponent<ParticleSystem>();
        }
    }
    void Update()
    {
        // Polled because the local director may not be ready at Start. Once the field is set, this
        // branch stops running, so SetActive is subscribed only once.
        if (m_toolService == null)
        {
            GetToolService();
            if (m_toolService != null)
            {
                m_toolService.OnToolUIActiveChanged += SetActive;
            }
        }
    }
}
