using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The filter buttons of the selfie scene: one per FilterDesc, copied from the button prefab under
/// this list and locked under the filter's name. Choosing a button enables it and disables the
/// others.
/// </summary>
public class FaceRecognitionFiltersList : MonoBehaviour
{
    private const string k_lockCategory = "SelfieFilters";

    [Serializable]
    public class FilterDesc
    {
        public string DisplayName;
        public string ImageKey;
        public string PrefabPath;
    }

    [SerializeField] private FilterDesc[] m_filters = null;
    [SerializeField] private GameObject m_buttonPrefab = null;

    private List<FaceRecognitionFilterButton> m_buttons = new List<FaceRecognitionFilterButton>();

    /// <summary>
    /// The lock is set after the filter, so building the list pushes no lock response.
    /// </summary>
    public void Initialize(FaceRecognitionService in_service)
    {
        foreach (FilterDesc desc in m_filters)
        {
            GameObject item = Instantiate(m_buttonPrefab, transform);
            FaceRecognitionFilterButton button = item.GetComponentInChildren<FaceRecognitionFilterButton>(true);
            button.FaceRecognitionService = in_service;
            button.SetFilter(desc, string.Empty);
            button.GetComponent<UILockedButtonStatusController>().SetLockName(desc.DisplayName, k_lockCategory);
            m_buttons.Add(button);
        }
    }

    public void SelectFilter(FaceRecognitionFilterButton in_button)
    {
        foreach (FaceRecognitionFilterButton button in m_buttons)
        {
            button.SetEnable(button == in_button);
        }
    }
}
