/*
 * Alert box view that shows a message and sets the point its appear animation hides toward.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIAlertBox : UIBMonoAnimated
{
	private const string k_name = "UIAlertBox";

	private string m_message;
	private TextMeshProUGUI m_tmpText;

	public override void StartInitializationState()
	{
		m_UIContainer = gameObject.transform.Find("UI").gameObject;
		// UpdateMessage depends on this lookup, so initialisation must happen before any message
		// is set.
		m_tmpText = GetComponentInChildren<TextMeshProUGUI>();
	}

	public void UpdateMessage(string msg)
	{
		m_message = msg;
		m_tmpText.text = m_message;
	}

    public void SetVanishingPoint(Vector2 screenPoint)
    {
        Vector2 localCursor;
        // The screen point is converted into the container's local space using the main camera,
        // then stored as the UIAppear component's HiddenPostion.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_UIContainer.GetComponent<RectTransform>(), screenPoint, Camera.main, out localCursor);
        GetComponentInChildren<UIAppear>().HiddenPostion = localCursor;
    }
}
