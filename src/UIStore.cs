/*
 * Store screen that lists in-app products in a horizontal scroll view, with a fading loading
 * panel, a spinning loading wheel and a restore entry. SetupIntro must run before the intro plays.
 * It pads and offsets the scroll content, parks the scroll rect off screen and starts the intro.
 * UpdateActiveState then slides the list in, pauses, and scrolls to the chosen item. Dismissing
 * fades the loading panel and slides the list off screen before hiding the animated children. The
 * FSM completes only after both phases.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UIStore : UIBMonoAnimated
{
    private const float k_itemAnimDuration = 0.3f;
    private const float k_itemAnimDelay = 0.15f;
    /// <summary>
    /// Horizontal offset in anchored units that puts the scroll rect off screen; its sign is chosen
    /// in SetupIntro.
    /// </summary>
    private const float k_itemOffscreenX = 5500f;
    private const float k_introAnimDuration = 1f;
    private const float k_introAnimPauseDuration = 0.6f;

    [SerializeField]
    private CanvasGroup m_loadingPanelGroup;
    [SerializeField]
    private Transform m_loadingWheel;
	[SerializeField]
	private TextLocalisationMono m_loadingText;
    [SerializeField]
    private Button m_closeButton;
    [SerializeField]
    private IUIStoreItemMono[] m_allItems;

	[SerializeField]
	private CanvasGroup m_restoreItem;

    [SerializeField]
    private RectTransform m_scrollRect;
    private Transform m_scrollContent;

    /// <summary>
    /// Drives the loading panel's alpha in both the active and dismissing updates.
    /// </summary>
    private FloatTween m_loadingAssemblyTween = new FloatTween();
    private float m_itemOffscreenX;

    private FloatTween m_introTween = new FloatTween();
    private float m_introWaitTimer;
    /// <summary>
    /// Index of the content child the intro scrolls to in its last phase.
    /// </summary>
    private int m_introEndIndex;
    /// <summary>
    /// Intro phases run in this order: ENTERING slides the list in, WAITING pauses, FINISHING
    /// scrolls to the end item, then NONE.
    /// </summary>
    private enum IntroState
    {
        NONE,

        ENTERING,
        WAITING,
        FINISHING
    }
    private IntroState m_introState;

    private const string k_name = "UIStore";
    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("UI").gameObject;

        base.StartInitializationState();
    }

    public void SetupIntro(int endIndex)
    {
        ScrollRect scrollRect = m_scrollRect.GetComponent<ScrollRect>();

        // An end index beyond the content's children leaves the intro and offsets unchanged.
        if (endIndex < scrollRect.content.childCount)
        {
            // Layout is forced first so the viewport width, preferred widths and child positions
            // read below are current.
            Canvas.ForceUpdateCanvases();

            // Setup padding so first and last item can be selected
            HorizontalLayoutGroup layout = scrollRect.GetComponentInChildren<HorizontalLayoutGroup>();
            // Example: a viewport 1000 wide and an item 400 wide give 300 on each side, which lets
            // an edge item reach the centre.
            float padding = (scrollRect.viewport.rect.width- m_allItems[0].GetComponentInChildren<ILayoutElement>().preferredWidth) / 2f;
            layout.padding.left = layout.padding.right = (int)padding;

            if (endIndex != 0)
            {
                int firstChildIndex = 0;
                Transform firstChild = scrollRect.content.GetChild(firstChildIndex);
                float offset = scrollRect.viewport.position.x - firstChild.position.x;
                // Content is shifted so the chosen child lines up with the viewport's x, and the
                // off-screen side used by the slide-in is chosen here.
                scrollRect.content.Translate(offset, 0f, 0f);

                m_itemOffscreenX = k_itemOffscreenX;
            }
            else
            {
                Transform endChild = scrollRect.content.GetChild(endIndex);
                float offset = scrollRect.viewport.position.x - endChild.position.x;
                scrollRect.content.Translate(offset, 0f, 0f);

                m_itemOffscreenX = -k_itemOffscreenX;
            }

            m_introEndIndex = endIndex;

            Vector2 pos = m_scrollRect.anchoredPosition;
            pos.x = m_itemOffscreenX;
            m_scrollRect.anchoredPosition = pos;

            if (m_introEndIndex >= 0)
            {
                m_introState = IntroState.ENTERING;
                // The slide-in runs from the off-screen x to 0 over 0.5 seconds.
                m_introTween.Initialise(0f, 0.5f, m_itemOffscreenX, 0f, EasingType.QUAD_EASE_OUT, EasingOption.NORMAL);
            }
            else
            {
                m_introState = IntroState.NONE;
            }

            // Cached for the FINISHING phase, which moves the content directly.
            m_scrollContent = scrollRect.content;
        }
    }
    public override void StartPresentingState()
	{
		GlobalDirector.Service<AudioService>().Play2DSound("UI_Transition");

        Vector2 pos = m_scrollRect.anchoredPosition;
        // Starting off screen keeps the list hidden until the intro moves it.
        pos.x = m_itemOffscreenX;
        m_scrollRect.anchoredPosition = pos;

        base.StartPresentingState();
    }

    private enum DismissState
    {
        HIDING_ITEMS,
        HIDING_MAIN
    }
    /// <summary>
    /// Dismissing first slides the list away, then waits for the animated children to finish
    /// hiding.
    /// </summary>
    private DismissState m_dismissState;
    public override void StartDismissingState()
    {
        GlobalDirector.Service<AudioService>().Play2DSound("UI_Transition");

        m_dismissState = DismissState.HIDING_ITEMS;

		HideLoading(0.2f);

        // The intro tween is reused to slide the list from where it is now to the off-screen side
        // over 1 second.
        m_introTween.Initialise(0f, 1f, m_scrollRect.anchoredPosition.x, m_itemOffscreenX, EasingType.QUAD_EASE_IN, EasingOption.NORMAL);
    }

    public override void UpdateDismissingState()
    {
        if (m_dismissState == DismissState.HIDING_ITEMS)
        {
            // The loading fade is advanced here as well, so it keeps fading during dismissing.
            if (m_loadingAssemblyTween.IsInitialised() && !m_loadingAssemblyTween.IsFinished())
            {
                m_loadingPanelGroup.alpha = m_loadingAssemblyTween.UpdateWithDeltaX(UnityEngine.Time.deltaTime);
                m_loadingPanelGroup.blocksRaycasts = m_loadingPanelGroup.alpha > 0f;
            }

            if (m_introTween.IsInitialised() && !m_introTween.IsFinished())
            {
                Vector2 position = m_scrollRect.anchoredPosition;
                position.x = m_introTween.UpdateWithDeltaX(UnityEngine.Time.deltaTime);
                m_scrollRect.anchoredPosition = position;
            }

            var resetXWhenFinished =  m_introTween.IsFinished();

            if (resetXWhenFinished)
            {
                // The animated children are hidden only once the list has finished sliding out.
                PresentMonos(false);

                m_dismissState = DismissState.HIDING_MAIN;
            }
        }
        else if (m_dismissState == DismissState.HIDING_MAIN)
        {
			if (!AreMonosAnimating()) 
			{
				m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
			}
        }
    }

	public override void StartDismissedState()
	{
        m_UIContainer.SetActive(false);
        
        // Resetting alpha and raycast blocking keeps a leftover loading panel from showing or
        // catching taps on the next present.
        m_loadingPanelGroup.alpha = 0f;
        m_loadingPanelGroup.blocksRaycasts = false;

        Vector2 pos = m_scrollRect.anchoredPosition;
        pos.x = m_itemOffscreenX;
        m_scrollRect.anchoredPosition = pos;
    }

	public void EnableRestore(bool enabled)
	{
		if (m_restoreItem != null)
		{
			// Only alpha and interactable change, so the restore item keeps its layout space when
			// hidden.
			m_restoreItem.alpha = enabled ? 1f : 0f;
			m_restoreItem.interactable = enabled;
		}
	}

    public void ShowLoading(string masterTextKey, bool allowClosing, float duration, params string[] injectedText)
    {
		m_loadingText.SetText(masterTextKey, injectedText);

        // The fade starts from the current alpha, so calling this again mid-fade does not cause a
        // jump.
        m_loadingAssemblyTween.Initialise(0f, duration, m_loadingPanelGroup.alpha, 1f, EasingType.LINEAR, EasingOption.NORMAL);

        // Taps are blocked at once, even before the panel has faded in.
        m_loadingPanelGroup.blocksRaycasts = true;

        // The close button is disabled unless closing is allowed; HideLoading enables it again.
        m_closeButton.interactable = allowClosing;
    }

    public void ShowItems(IAPService.IAPProduct[] products)
    {
        Dictionary<string, int> packsWithLockedLocks = IAPUtils.FindPacksWithLockedLocks(false);

        LocalisationService localisation = GlobalDirector.Service<LocalisationService>();
        // Products and item slots are paired by index, and the loop stops at whichever list is
        // shorter.
        for (int i = 0, j = 0; i < products.Length && j < m_allItems.Length; i++, j++)
        {
            // A product counts as available only if IAPUtils allows it and its pack still has
            // locked locks.
            bool availableToPurchase = IAPUtils.IsAvailableToPurchase(products[i], products) && packsWithLockedLocks.ContainsKey(products[i].ProductId);
            int numLocksInPack = availableToPurchase ? packsWithLockedLocks[products[i].ProductId] : 0;
			// The displayed count is reduced by 2 and clamped at zero: 5 locks show as 3, and 1
			// lock shows as 0.
			numLocksInPack = Mathf.Max(0, numLocksInPack - 2);
            string header = localisation.GetLocalisedText(IAPUtils.k_packToTextNameKey[products[i].ProductId]);
            string desc = string.Format(localisation.GetLocalisedText(IAPUtils.k_packToTextDescKey[products[i].ProductId]), numLocksInPack);
            // Each slot's animation is delayed by its index times 0.15 seconds, so the third slot
            // starts at 0.3 seconds; a missing image key gives an empty string.
            m_allItems[j].Show(products[i].ProductId, header, desc, products[i].LocalisedPriceString, 
                DictionaryUtils.GetValueOrDefault(IAPUtils.k_packToImageKey, products[i].ProductId, string.Empty),
                j * k_itemAnimDelay, k_itemAnimDuration, availableToPurchase);
        }
    }

	public void HideLoading(float duration)
	{
        // A zero duration hides the panel immediately, and the tween below then runs from 0 to 0.
        if (duration == 0f)
        {
            m_loadingPanelGroup.alpha = 0f;
            m_loadingPanelGroup.blocksRaycasts = false;
        }

		m_loadingAssemblyTween.Initialise(0f, duration, m_loadingPanelGroup.alpha, 0f, EasingType.LINEAR, EasingOption.NORMAL);

		m_closeButton.interactable = true;
	}

    public override void UpdateActiveState()
    {
        base.UpdateActiveState();
        
        if (m_loadingAssemblyTween.IsInitialised() && !m_loadingAssemblyTween.IsFinished())
        {
            m_loadingPanelGroup.alpha = m_loadingAssemblyTween.UpdateWithDeltaX(UnityEngine.Time.deltaTime);
            // The panel blocks raycasts only while it is at least partly visible.
            m_loadingPanelGroup.blocksRaycasts = m_loadingPanelGroup.alpha > 0f;
        }

        if (m_introState == IntroState.ENTERING)
        {
            if (! m_introTween.IsFinished())
            {
                Vector2 position = m_scrollRect.anchoredPosition;
                position.x = m_introTween.UpdateWithDeltaX(UnityEngine.Time.deltaTime);
                m_scrollRect.anchoredPosition = position;
            }
            else
            {
                // The phase changes on the frame after the slide-in finishes, then the pause
                // starts.
                m_introState = IntroState.WAITING;
                m_introWaitTimer = k_introAnimPauseDuration;
            }
        }
        else if (m_introState == IntroState.WAITING)
        {
            m_introWaitTimer -= UnityEngine.Time.deltaTime;
            if (m_introWaitTimer <= 0f)
            {
                m_introState = IntroState.FINISHING;

                ScrollRect scrollRect = m_scrollRect.GetComponent<ScrollRect>();
                // The end child's offset is measured again after the slide-in, and the content's
                // world x is tweened so that child lines up with the viewport's x.
                Transform endChild = scrollRect.content.GetChild(m_introEndIndex);
                float offset = scrollRect.viewport.position.x - endChild.position.x;

                m_introTween.Initialise(0f, 0.5f, scrollRect.content.position.x, 
                    scrollRect.content.position.x + offset, EasingType.QUAD_EASE_OUT, EasingOption.NORMAL);
            }
        }
        else if (m_introState == IntroState.FINISHING)
        {
            if (!m_introTween.IsFinished())
            {
                Vector3 position = m_scrollContent.position;
                position.x = m_introTween.UpdateWithDeltaX(UnityEngine.Time.deltaTime);
                m_scrollContent.position = position;
            }
            else
            {
                m_introState = IntroState.NONE;
            }
        }

        // The wheel makes one full turn per second and keeps spinning even while the loading panel
        // is hidden.
        m_loadingWheel.Rotate(0, 0, -360f * UnityEngine.Time.deltaTime);
    }
}
