/*
 * Tracks a group of UINavigationElement children and which of them are selected, and remembers the
 * previous selection so it can be restored. Init, run from Awake when m_autoInit is set, collects
 * the elements below this object and registers itself with each one, which routes their clicks
 * here. Start can then select the first element. Select normally replaces the whole selection,
 * while passing false for deselectOthers adds to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UINavigationManager : MonoBehaviour
{
    List<UINavigationElement> m_navElements = new List<UINavigationElement>();
    List<UINavigationElement> m_selectedNavElements = new List<UINavigationElement>();
    /// <summary>
    /// Snapshot of the selection, taken each time Select replaces it; SelectPrevious restores from
    /// it.
    /// </summary>
    List<UINavigationElement> m_previouslySelectedElements = new List<UINavigationElement>();

    bool m_manualSelectionEnabled = true;
    public bool m_autoInit = true;
    public bool m_selectFirstOnStart = true;

    void Awake()
    {
        if (m_autoInit)
        {
            Init();
        }
    }

    void Start()
    {
        if (m_selectFirstOnStart)
        {
        	SelectFirst(UISelectionType.AUTO);
        }
    }

    public void EnableManualSelection(bool enabled)
    {
    	m_manualSelectionEnabled = enabled;
    }

    public void Init()
    {
        // Replaces the list, so elements added earlier through AddNavElement are dropped unless
        // they are children of this object.
        m_navElements = new List<UINavigationElement>(GetComponentsInChildren<UINavigationElement>());
        foreach (UINavigationElement elem in m_navElements)
        {
            elem.RegisterNavigationManager(this);
        }
    }

    public void AddNavElement(UINavigationElement element)
    {
        m_navElements.Add(element);
        element.RegisterNavigationManager(this);
    }

    public void DeselectAll(UISelectionType selectionType)
    {
        foreach (UINavigationElement elem in m_navElements)
        {
            // Deselects every element, including ones that were not selected, and each raises
            // OnSelected. The previous-selection record is left untouched.
            elem.Select(false, selectionType);
        }

        m_selectedNavElements.Clear();
    }

    public void SelectFirst(UISelectionType selectionType)
    {
        if (m_navElements.Count > 0)
        {
            Select(m_navElements[0], selectionType);
        }
    }

    public bool SelectPrevious(UISelectionType selectionType)
    {
        if (m_previouslySelectedElements.Count > 0)
        {
            // Copied because the first Select call clears m_previouslySelectedElements. For
            // example, with A and B stored, Select(A) replaces the selection and re-records it,
            // then Select(B, ..., false) adds B.
            List<UINavigationElement> toRestore = new List<UINavigationElement>(m_previouslySelectedElements);
            for (int i = 0; i < toRestore.Count; i++)
            {
                Select(toRestore[i], selectionType, i == 0);
            }
            return true;
        }
        return false;
    }

    public void Select(UINavigationElement navElem, UISelectionType selectionType, bool deselectOthers = true)
    {
        // An ignored manual call leaves all the lists untouched.
        if (selectionType == UISelectionType.MANUAL && !m_manualSelectionEnabled) return;

        if (deselectOthers)
        {
            m_previouslySelectedElements.Clear();

            if (m_selectedNavElements.Count > 0)
            {
                m_previouslySelectedElements.AddRange(m_selectedNavElements);
            }

            for (int i = 0; i < m_selectedNavElements.Count; i++)
            {
                m_selectedNavElements[i].Select(false, selectionType);
            }
            m_selectedNavElements.Clear();
        }

        // Runs after the others are deselected, so their OnSelected(false) events come before this
        // element's true event.
        m_selectedNavElements.Add(navElem);
        navElem.Select(true, selectionType);
    }

    public void Deselect(UINavigationElement navElem, UISelectionType selectionType)
    {
        if (selectionType == UISelectionType.MANUAL && !m_manualSelectionEnabled) return;

        // Only elements in the current selection are affected, and the previous-selection record
        // is not updated.
        int index = m_selectedNavElements.IndexOf(navElem);
        if (index >= 0)
        {
            navElem.Select(false, selectionType);
            m_selectedNavElements.RemoveAt(index);
        }
    }
}
