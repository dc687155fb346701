// Stand-in for UnityEngine (Unity engine): Input, fed by the host (touches, the mouse, keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys (Escape is the phone's back button).</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    /// <summary>The stage of a touch.</summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// What the player does. The host feeds it between frames through SetTouches, SetMouse and
    /// PressKey; the presses and releases read as such during the next frame.
    /// </summary>
    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];
        private static Vector3 s_mousePosition;
        private static bool s_mouseHeld;
        private static bool s_mousePressPending;
        private static bool s_mouseReleasePending;
        private static bool s_mousePressed;
        private static bool s_mouseReleased;
        private static readonly HashSet<KeyCode> s_keysPending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return s_touches[index];
        }

        /// <summary>Held: button 0 (the left button or the finger).</summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && (s_mouseHeld || s_mousePressed);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_mousePressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_mouseReleased;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keysUp.Contains(key);
        }

        #region Host hooks

        /// <summary>Host hook: the fingers on the screen from now on (none to lift them all).</summary>
        public static void SetTouches(params Touch[] in_touches)
        {
            s_touches = in_touches != null ? (Touch[])in_touches.Clone() : new Touch[0];
        }

        /// <summary>Host hook: moves the mouse and holds or releases its button; a press or release reads as such in the next frame.</summary>
        public static void SetMouse(Vector3 in_position, bool in_down)
        {
            s_mousePosition = in_position;
            if (in_down && !s_mouseHeld)
            {
                s_mousePressPending = true;
            }
            else if (!in_down && s_mouseHeld)
            {
                s_mouseReleasePending = true;
            }
            s_mouseHeld = in_down;
        }

        /// <summary>Host hook: presses a key; it reads as down (GetKeyDown, GetKey) for the next frame only, then as up for one frame.</summary>
        public static void PressKey(KeyCode in_key)
        {
            s_keysPending.Add(in_key);
        }

        #endregion

        internal static void BeginFrame()
        {
            s_mousePressed = s_mousePressPending;
            s_mouseReleased = s_mouseReleasePending;
            s_mousePressPending = false;
            s_mouseReleasePending = false;
            s_keysUp.Clear();
            s_keysUp.UnionWith(s_keysDown);
            s_keysDown.Clear();
            s_keysDown.UnionWith(s_keysPending);
            s_keysPending.Clear();
        }

        internal static void EndFrame()
        {
            s_mousePressed = false;
            s_mouseReleased = false;
        }

        internal static void Reset()
        {
            s_touches = new Touch[0];
            s_mousePosition = Vector3.zero;
            s_mouseHeld = false;
            s_mousePressPending = false;
            s_mouseReleasePending = false;
            s_mousePressed = false;
            s_mouseReleased = false;
            s_keysPending.Clear();
            s_keysDown.Clear();
            s_keysUp.Clear();
            multiTouchEnabled = true;
        }
    }
}
