/*
 * Shows a Slider's value in a Text label through a format string, updating on every change and
 * once on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class UISliderValueText : MonoBehaviour
{
    [SerializeField]
    Text m_text;

    [Tooltip("Format to use with string.Format")]
    [SerializeField]
    private string m_format = "{0:0.0}";

    void OnValueChanged(float value)
    {
        // With the default format, a value of 3 shows as "3.0".
        m_text.text = string.Format(m_format, value);
    }

    void Awake()
    {
        Slider slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener(OnValueChanged);
        OnValueChanged(slider.value);
    }
}
