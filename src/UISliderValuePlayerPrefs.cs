/*
 * Stores a Slider's value in PlayerPrefs under a configurable key, loading it on Awake and saving
 * each change. An empty key turns off both.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class UISliderValuePlayerPrefs : MonoBehaviour
{
    [SerializeField]
    string m_playerPrefsKey;

    void OnValueChanged(float value)
    {
        if (!string.IsNullOrEmpty(m_playerPrefsKey))
        {
            PlayerPrefs.SetFloat(m_playerPrefsKey, value);
        }
    }

    void Awake()
    {
        Slider slider = GetComponent<Slider>();

        if (!string.IsNullOrEmpty(m_playerPrefsKey))
        {
            // The stored value wins. The slider's current value is used only when the key has no
            // entry.
            slider.value = PlayerPrefs.GetFloat(m_playerPrefsKey, slider.value);
        }

        slider.onValueChanged.AddListener(OnValueChanged);
        // Saves the starting value at once, so the key holds a value even if the slider never
        // moves.
        OnValueChanged(slider.value);
    }
}
