/*
 * Represents one selectable navigation button. When selected, its backdrop and icon swap sprites
 * through their UISpriteSetter components, and it can show or hide a staggered submenu. A click
 * goes through the registered UINavigationManager when there is one, so the manager controls the
 * other selections; without a manager the element toggles itself. Every Select call raises
 * OnSelected with the new state and the selection type, and Awake starts the element deselected.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LordeRix;

public class UINavigationElement : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string StandardBackdrop;
    [SerializeField]
    private string StandardIcon;
    [SerializeField]
    private string HighlightedBackdrop;
    [SerializeField]
    private string HighlightedIcon;
    [Tooltip("Automatically finds 'Backdrop' unless specified")]
    [SerializeField]
    private Image Backdrop;
    [Tooltip("Automatically finds 'Icon' unless specified")]
    [SerializeField]
    private Image Icon;
    [Tooltip("The submenu (of type UIAppearStaggeredList) to enable/disable on click")]
    [SerializeField]
    private UIAppearStaggeredList m_subMenu;

    private bool m_selected;
    private UINavigationManager m_navigationManager;

    private UISpriteSetter m_backdropSS;
    private UISpriteSetter m_iconSS;

    public int SortType
    {
        get;
        set;
    }

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<UINavigationElement, bool, UISelectionType> OnSelected = (a, b, c) => {}; //Callback (UINavigationElement, selected, selectionType)

    void Awake()
    {
        // Inspector references win; otherwise the code looks for children named Backdrop and Icon.
        Transform BackdropTransform = (Backdrop) ? Backdrop.transform : transform.Find("Backdrop");
        Transform IconTransform = (Icon) ? Icon.transform : transform.Find("Icon");

        if (BackdropTransform)
        {
            // The sprite setter is looked up on the image's own object; if it is missing, the
            // field stays null.
            Backdrop = BackdropTransform.GetComponent<Image>();
            m_backdropSS = Backdrop.GetComponent<UISpriteSetter>();
        }

        if (IconTransform)
        {
            Icon = IconTransform.GetComponent<Image>();
            m_iconSS = Icon.GetComponent<UISpriteSetter>();
        }
        Select(false, UISelectionType.AUTO);
    }

    public void Select(bool select, UISelectionType selectionType)
    {
        if (select)
        {
            // An empty sprite name leaves that image's current sprite in place.
            if (Backdrop && !String.IsNullOrEmpty(HighlightedBackdrop))
            {
                m_backdropSS.SetSprite(HighlightedBackdrop);
            }

            if (Icon && !String.IsNullOrEmpty(HighlightedIcon))
            {
                m_iconSS.SetSprite(HighlightedIcon);
            }
        }
        else
        {
            if (Backdrop && !String.IsNullOrEmpty(StandardBackdrop))
            {
                m_backdropSS.SetSprite(StandardBackdrop);
            }

            if (Icon && !String.IsNullOrEmpty(StandardIcon))
            {
                m_iconSS.SetSprite(StandardIcon);
            }
        }

        m_selected = select;

        if (m_subMenu)
        {
            m_subMenu.ShowUI(select);
        }

        // Refresh runs even when no key changed, so a sprite setter that has not loaded its atlas
        // yet gets another attempt.
        if (m_backdropSS)
        {
            m_backdropSS.Refresh();
        }

        if (m_iconSS)
        {
            m_iconSS.Refresh();
        }

        // Raised on every call, including the deselect from Awake and repeats of the current
        // state.
        OnSelected(this, m_selected, selectionType);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With a manager, a click always asks to select this element, and the manager may ignore
        // manual input. Without one, each click flips the state.
        if (m_navigationManager != null)
        {
            m_navigationManager.Select(this, UISelectionType.MANUAL);
        }
        else
        {
            Select(!m_selected, UISelectionType.MANUAL);
        }
    }

    public void RegisterNavigationManager(UINavigationManager nm)
    {
        m_navigationManager = nm;
    }

    public UINavigationManager GetManager()
    {
        return m_navigationManager;
    }

    public bool IsSelected()
    {
        return m_selected;
    }

    public bool HasSubMenu()
    {
        return m_subMenu != null;
    }
}
