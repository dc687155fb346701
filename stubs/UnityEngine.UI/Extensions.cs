// Stand-in for UnityEngine.UI.Extensions (the Unity UI Extensions library): HorizontalScrollSnap.
using System;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    /// <summary>A scroll view that snaps to whole pages. The stand-in stays on its first page.</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        private int m_currentPage;

        /// <summary>The index of the page shown.</summary>
        public int CurrentScreen()
        {
            return m_currentPage;
        }
    }
}
