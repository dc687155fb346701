// Stand-in for UnityEngine (Unity engine): RectOffset, WWWForm, RectTransformUtility, the
// immediate-mode GUI box and asset bundles. There are no asset bundles here: none loads.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Padding in pixels, kept as set.</summary>
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    /// <summary>Form fields for a web request, kept as added.</summary>
    public class WWWForm
    {
        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        public void AddField(string fieldName, string value)
        {
            m_fields[fieldName] = value;
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            m_fields[fieldName] = contents;
        }
    }

    /// <summary>Screen to rectangle conversions through a camera (null: screen space).</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 l_world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(l_world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 l_local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out l_local);
            return rect.rect.Contains(l_local);
        }
    }

    /// <summary>The immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>An asset bundle; none exists, so LoadFromFile gives null.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return null;
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            return new T[0];
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset;
    }
}
