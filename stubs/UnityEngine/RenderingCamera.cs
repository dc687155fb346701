// Stand-in for UnityEngine (Unity engine): Camera, with real screen/viewport/world conversions from its transform and the screen (or target texture) size.
using System;

namespace UnityEngine
{
    /// <summary>What a camera clears its target to before drawing.</summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    /// <summary>
    /// A camera. It looks along its transform's forward (z) axis; screen points are in pixels from
    /// the bottom left of its viewport rect, with z the distance in front of the camera. Rendering
    /// draws no art: Render clears the target texture to the background colour.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private const string k_mainCameraName = "Main Camera";

        private float m_orthographicSize = 5f;
        private bool m_orthographic = true;
        private float m_fieldOfView = 60f;
        private float m_aspect;
        private bool m_aspectSet;
        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        private RenderTexture m_targetTexture;
        private CameraClearFlags m_clearFlags = CameraClearFlags.Skybox;
        private Color m_backgroundColor = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0.0196078438f);
        private float m_nearClipPlane = 0.3f;
        private float m_farClipPlane = 1000f;

        /// <summary>
        /// The enabled, active camera on an object named "Main Camera" (the stand-in for the
        /// MainCamera tag), else the first enabled, active camera; null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] l_cameras = FindObjectsOfType<Camera>();
                Camera l_first = null;
                for (int i = 0; i < l_cameras.Length; i++)
                {
                    Camera l_camera = l_cameras[i];
                    if (l_camera == null || !l_camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (l_camera.gameObject.name == k_mainCameraName)
                    {
                        return l_camera;
                    }
                    if (l_first == null)
                    {
                        l_first = l_camera;
                    }
                }
                return l_first;
            }
        }

        /// <summary>True in the stand-in by default: the game's scene cameras are orthographic.</summary>
        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        /// <summary>Width over height: of the pixel rect, until set (ResetAspect goes back to that).</summary>
        public float aspect
        {
            get
            {
                if (m_aspectSet)
                {
                    return m_aspect;
                }
                Rect l_pixelRect = PixelRect;
                return l_pixelRect.height > 0f ? l_pixelRect.width / l_pixelRect.height : 1f;
            }
            set
            {
                m_aspect = value;
                m_aspectSet = true;
            }
        }

        /// <summary>The viewport rect, normalised to the screen (0 to 1).</summary>
        public Rect rect
        {
            get { return m_rect; }
            set
            {
                float l_xMin = Mathf.Clamp01(value.x);
                float l_yMin = Mathf.Clamp01(value.y);
                float l_xMax = Mathf.Clamp01(value.xMax);
                float l_yMax = Mathf.Clamp01(value.yMax);
                m_rect = new Rect(l_xMin, l_yMin, Math.Max(0f, l_xMax - l_xMin), Math.Max(0f, l_yMax - l_yMin));
            }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_clearFlags; }
            set { m_clearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_farClipPlane; }
            set { m_farClipPlane = value; }
        }

        public void ResetAspect()
        {
            m_aspectSet = false;
        }

        /// <summary>Draws nothing (no art): the target texture, if any, is cleared to the background colour.</summary>
        public void Render()
        {
            if (m_targetTexture != null)
            {
                m_targetTexture.Clear(m_backgroundColor);
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect l_pixelRect = PixelRect;
            return new Vector3(
                l_pixelRect.width > 0f ? (position.x - l_pixelRect.x) / l_pixelRect.width : 0f,
                l_pixelRect.height > 0f ? (position.y - l_pixelRect.y) / l_pixelRect.height : 0f,
                position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l_local = WorldToCamera(position);
            Vector2 l_half = HalfExtentsAt(l_local.z);
            return new Vector3(
                l_half.x != 0f ? (l_local.x / l_half.x + 1f) * 0.5f : 0.5f,
                l_half.y != 0f ? (l_local.y / l_half.y + 1f) * 0.5f : 0.5f,
                l_local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l_viewport = WorldToViewportPoint(position);
            Rect l_pixelRect = PixelRect;
            return new Vector3(
                l_pixelRect.x + l_viewport.x * l_pixelRect.width,
                l_pixelRect.y + l_viewport.y * l_pixelRect.height,
                l_viewport.z);
        }

        /// <summary>The world point under a screen point, position.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 l_viewport = ScreenToViewportPoint(position);
            Vector2 l_half = HalfExtentsAt(position.z);
            Vector3 l_local = new Vector3((l_viewport.x * 2f - 1f) * l_half.x, (l_viewport.y * 2f - 1f) * l_half.y, position.z);
            return CameraToWorld(l_local);
        }

        /// <summary>The ray from the near plane through a screen point (straight ahead when orthographic).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 l_origin = ScreenToWorldPoint(new Vector3(position.x, position.y, m_nearClipPlane));
            if (m_orthographic)
            {
                return new Ray(l_origin, Rotation * Vector3.forward);
            }
            return new Ray(l_origin, l_origin - Position);
        }

        /// <summary>The viewport rect in pixels of the target texture, or of the screen.</summary>
        private Rect PixelRect
        {
            get
            {
                float l_width = m_targetTexture != null ? m_targetTexture.width : Screen.width;
                float l_height = m_targetTexture != null ? m_targetTexture.height : Screen.height;
                return new Rect(m_rect.x * l_width, m_rect.y * l_height, m_rect.width * l_width, m_rect.height * l_height);
            }
        }

        /// <summary>Half the view's width and height at a distance in front of the camera.</summary>
        private Vector2 HalfExtentsAt(float in_distance)
        {
            float l_halfHeight = m_orthographic
                ? m_orthographicSize
                : (float)Math.Tan(m_fieldOfView * Mathf.Deg2Rad * 0.5f) * in_distance;
            return new Vector2(l_halfHeight * aspect, l_halfHeight);
        }

        private Vector3 Position
        {
            get { return transform != null ? transform.position : Vector3.zero; }
        }

        private Quaternion Rotation
        {
            get { return transform != null ? transform.rotation : Quaternion.identity; }
        }

        private Vector3 CameraToWorld(Vector3 in_local)
        {
            return Position + Rotation * in_local;
        }

        private Vector3 WorldToCamera(Vector3 in_world)
        {
            return Quaternion.Inverse(Rotation) * (in_world - Position);
        }
    }
}
