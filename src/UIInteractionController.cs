/*
 * Lets a UI element take part in a shared UIBase. On Awake it first gives subclasses a chance to
 * cache components, then attaches itself to a base. That base is either the one assigned in the
 * inspector or the nearest ancestor that holds one. An element can interact only when both a
 * global flag (off until set) and a local flag (on by default) are true. Either setter calls the
 * UpdateUIInteractability hook so subclasses can apply the result.
 */
using UnityEngine;
using LordeRix;

public class UIInteractionController : MonoBehaviour
{
    protected MessageHandler m_messageHandler = null;
    protected bool m_globalInteractable = false;

    public UIBase m_base = null;
    public bool m_localInteractable = true;

    public bool GlobalInteractable { get { return m_globalInteractable; } }

    ///////////////////////////////////////////////////////////////////////////

    protected void Awake()
    {
        m_messageHandler = new MessageHandler(name, true);

        // FindComponents runs before registration, so subclass components are cached before the
        // base is told about this controller.
        FindComponents();
        RegisterWithBase();
    }

    public virtual void FindComponents()
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    protected void RegisterWithBase()
    {
        // An inspector-assigned base takes precedence; the parent search runs only when none is
        // set.
        if (m_base == null)
        {
            FindBase();
        }

        // If no ancestor carries a UIBase, the controller stays unregistered and m_base stays
        // null.
        if (m_base != null)
        {
            m_base.AddInteractionController(this);
        }
    }

    protected void FindBase()
    {
        // The search starts at the parent, so a UIBase on this same object is not found; the
        // closest ancestor wins.
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            UIBase found = parent.GetComponent<UIBase>();
            if (found != null)
            {
                m_base = found;
                break;
            }
        }
    }

    public void SetBase(UIBase in_base)
    {
        // Removes the controller from the previous base before it joins the new one.
        if (m_base != null)
        {
            m_base.RemoveInteractionController(this);
        }

        m_base = in_base;
        m_base.AddInteractionController(this);
    }

    protected void RelayInteractionToBase()
    {
        m_base.RelayInteraction(this);
    }

    ///////////////////////////////////////////////////////////////////////////

    public void SetLocalInteractable(bool in_interactable)
    {
        m_localInteractable = in_interactable;
        UpdateUIInteractability();
    }

    public void SetGlobalInteractable(bool in_interactable)
    {
        m_globalInteractable = in_interactable;
        UpdateUIInteractability();
    }

    public virtual void UpdateUIInteractability()
    {
    }

    /// <summary>
    /// Both flags must hold, e.g. global true and local false gives false.
    /// </summary>
    protected bool ShouldInteract()
    {
        return (m_globalInteractable && m_localInteractable);
    }
}
