/*
 * Keeps a door's open state in the Animator's "doorOpen" bool, which the methods below both read
 * and write.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DoorControl : MonoBehaviour
{
    private Animator m_animator = null;

    private void Start()
    {
        // m_animator stays null until Start runs, so the other methods need it to have run first.
        m_animator = GetComponent<Animator>();
    }

    public void SetOpen(bool isOpen)
    {
        // Writes only when the value changes.
        if (m_animator.GetBool("doorOpen") != isOpen)
        {
            m_animator.SetBool("doorOpen", isOpen);
        }
    }

    public void ToggleDoor()
    {
        bool isOpen = m_animator.GetBool("doorOpen");
        SetOpen(!isOpen);
    }
    
    public bool IsOpen()
    {
        return m_animator.GetBool("doorOpen");
    }
}
