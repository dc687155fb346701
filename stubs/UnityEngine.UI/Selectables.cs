// Stand-in for UnityEngine.UI (Unity UI): the controls Selectable, Button, Toggle and Slider.
// Their events are real: Button.onClick.Invoke() calls the listeners (the host taps a button this
// way), and setting Toggle.isOn or Slider.value to a new value sends onValueChanged, as in Unity.
// A control takes input (IsInteractable) only where the CanvasGroups above it let it, as in Unity.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base class of the controls the user can interact with.</summary>
    public class Selectable : UIBehaviour
    {
        private bool m_interactable = true;

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        /// <summary>
        /// As in Unity: the control takes input when its own flag is set and no enabled
        /// CanvasGroup on its object or above it is non-interactable.
        /// </summary>
        public bool IsInteractable()
        {
            for (Transform parent = transform; parent != null; parent = parent.parent)
            {
                foreach (CanvasGroup group in parent.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return m_interactable;
        }
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
        /// <summary>The event a click sends.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_onClick; }
            set { m_onClick = value; }
        }
    }

    /// <summary>An on/off switch.</summary>
    public class Toggle : Selectable
    {
        /// <summary>The event a change of isOn sends, with the new value.</summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value sends onValueChanged.</summary>
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value)
                {
                    return;
                }
                m_isOn = value;
                onValueChanged.Invoke(m_isOn);
            }
        }
    }

    /// <summary>A slider with a value from 0 to 1 (Unity's default range).</summary>
    public class Slider : Selectable
    {
        /// <summary>The event a change of value sends, with the new value.</summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private const float k_minValue = 0f;
        private const float k_maxValue = 1f;

        private float m_value;
        private SliderEvent m_onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_onValueChanged; }
            set { m_onValueChanged = value; }
        }

        /// <summary>Kept within the range; setting a new value sends onValueChanged.</summary>
        public float value
        {
            get { return m_value; }
            set
            {
                float clamped = Mathf.Clamp(value, k_minValue, k_maxValue);
                if (m_value == clamped)
                {
                    return;
                }
                m_value = clamped;
                m_onValueChanged.Invoke(m_value);
            }
        }
    }
}
