/*
 * Draws a full-screen box tinted with a set colour through the immediate-mode GUI, which serves as
 * the fade overlay.
 */
using UnityEngine;

namespace LordeRix
{
    [RequireComponent(typeof(Camera))]
    public class ScreenEffectMono : MonoBehaviour
    {
        public void SetColour(Color in_color)
        {
            m_colour = in_color;
        }

        void Awake()
        {
            // Draw a one pixel white texture
            m_newTexture = new Texture2D(1, 1);
            // A single white pixel lets GUI.color alone decide the drawn colour and alpha.
            m_newTexture.SetPixel(0, 0, Color.white);
            m_newTexture.Apply();

            m_newStyle = new GUIStyle();
            m_newStyle.normal.background = m_newTexture;
            // The rectangle uses the screen size at Awake and is not recomputed afterwards.
            m_rectangle = new Rect(0, 0, Screen.width, Screen.height);
        }

        void OnGUI()
        {
            // Backup color
            Color originalColour = GUI.color;
            GUI.color = m_colour;
            GUI.Box(m_rectangle, string.Empty, m_newStyle);
            // Restoring GUI.color keeps later OnGUI drawing untinted.
            GUI.color = originalColour;
        }

        private Color m_colour;

        private Texture2D m_newTexture = null;
        private GUIStyle m_newStyle = null;
        private Rect m_rectangle;
    }
}
