/*
 * Keeps the first instance to wake as the static main reference; later instances leave it
 * unchanged.
 */
using UnityEngine;

public class UICanvasController : MonoBehaviour
{
	public static UICanvasController main
	{
		get
		{
			return m_main;
		}
	}

	static UICanvasController m_main = null;

	// Use this for initialization
	void Awake()
	{
		if (m_main == null)
		{
			m_main = this;
		}
	}
}
