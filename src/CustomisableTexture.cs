using System.Collections.Generic;
using System.IO;
using LordeRix;
using UnityEngine;

/// <summary>
/// A Texture2D the game edits, cut into named sub-rectangles (TextureRegion). It loads the edited
/// copy saved in the data folder when one exists, else its source from Resources, else it starts
/// blank. Region edits mark it modified and the upload (Apply) happens later, in
/// ApplyModifications. CustomisableTextureService creates, shares and unloads these by label.
/// </summary>
public class CustomisableTexture
{
    /// <summary>
    /// Ordered so that access levels compare: READ_ONLY &lt; WRITE_NON_READABLE &lt; READ_WRITE.
    /// </summary>
    public enum AccessType
    {
        READ_ONLY,
        WRITE_NON_READABLE,
        READ_WRITE
    }

    /// <summary>
    /// Where the pixels came from: the source asset, the copy saved in the data folder, or neither
    /// (a freshly made blank texture).
    /// </summary>
    public enum InstantiationType
    {
        SOURCE,
        PERSISTENT,
        NEW
    }

    /// <summary>
    /// Size of the blank texture made when a source is given but nothing loads.
    /// </summary>
    private const int k_blankSize = 2;

    /// <summary>
    /// Source files are named as in the project ("x.bytes" holds a PNG); Resources paths have no
    /// extension.
    /// </summary>
    private static readonly string[] k_sourceExtensions = new string[] { ".bytes", ".png" };

    private string m_sourcePath;
    private string m_persistencePath;
    private bool m_modified;
    private Dictionary<string, TextureRegion> m_regions = new Dictionary<string, TextureRegion>();

    public Texture2D texture { get; private set; }

    /// <summary>
    /// The texel size the regions are laid out in. It follows the texture except after
    /// ConvertToHalfSizeReadOnly, which halves the texture only and sets Scale.
    /// </summary>
    public int w { get; private set; }
    public int h { get; private set; }

    /// <summary>
    /// Texture pixels per region texel (texture.width / w): 1, or 0.5 once halved.
    /// </summary>
    public float Scale { get; private set; }

    /// <summary>
    /// The label the service knows this texture by.
    /// </summary>
    public string Label { get; private set; }

    /// <summary>
    /// The label's file name without folder or extension, e.g. "pattern_base" for
    /// "CharacterTextures/nails/tips/pattern_base.bytes".
    /// </summary>
    public string Name { get; private set; }

    public AccessType Access { get; private set; }
    public InstantiationType Instantiation { get; private set; }

    /// <summary>
    /// Loads from in_persistencePath (data folder) if that file exists, else from in_sourcePath
    /// (Resources). A persistence path with an empty file name (".png") counts as none.
    /// </summary>
    public CustomisableTexture(string in_label, string in_sourcePath, string in_persistencePath, AccessType in_access)
    {
        Init(in_label, in_sourcePath, in_persistencePath, in_access);
        if (!LoadPersistentTexture())
        {
            Texture2D source = LoadSourceTexture();
            if (source != null)
            {
                SetTexture(source, InstantiationType.SOURCE);
            }
            else
            {
                SetTexture(CreateFilledTexture(k_blankSize, k_blankSize, new Color32(0, 0, 0, 0)), InstantiationType.NEW);
            }
        }
    }

    /// <summary>
    /// A texture of in_w by in_h: the saved copy resampled to that size if one exists, else filled
    /// with in_clearColour.
    /// </summary>
    public CustomisableTexture(string in_label, int in_w, int in_h, string in_persistencePath, Color32 in_clearColour)
    {
        Init(in_label, null, in_persistencePath, AccessType.READ_WRITE);
        if (LoadPersistentTexture())
        {
            if (w != in_w || h != in_h)
            {
                ResampleTextureWithSize(in_w, in_h);
            }
        }
        else
        {
            SetTexture(CreateFilledTexture(in_w, in_h, in_clearColour), InstantiationType.NEW);
        }
    }

    private void Init(string in_label, string in_sourcePath, string in_persistencePath, AccessType in_access)
    {
        Label = in_label;
        Name = Path.GetFileNameWithoutExtension(in_label);
        Access = in_access;
        m_sourcePath = in_sourcePath;
        m_persistencePath = string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(in_persistencePath)) ? null : in_persistencePath;
    }

    #region Regions

    /// <summary>
    /// Replaces any region of the same name. in_y counts from the top of the texture, as in a
    /// Spine atlas.
    /// </summary>
    public TextureRegion CreateRegion(int in_x, int in_y, int in_w, int in_h, string in_name, bool in_rotated = false)
    {
        TextureRegion region = new TextureRegion(in_name, this, in_x, in_y, in_w, in_h, Access == AccessType.READ_ONLY, in_rotated);
        m_regions[in_name] = region;
        return region;
    }

    /// <summary>
    /// Returns the region already made under in_name (whatever its rectangle), or makes it.
    /// </summary>
    public TextureRegion CreateOrGetRegion(int in_x, int in_y, int in_w, int in_h, string in_name, bool in_rotated = false)
    {
        TextureRegion region = GetRegion(in_name);
        if (region == null)
        {
            region = CreateRegion(in_x, in_y, in_w, in_h, in_name, in_rotated);
        }
        return region;
    }

    /// <summary>
    /// Null when there is no region of that name.
    /// </summary>
    public TextureRegion GetRegion(string in_name)
    {
        TextureRegion region = null;
        if (in_name != null)
        {
            m_regions.TryGetValue(in_name, out region);
        }
        return region;
    }

    public string[] GetRegionNames()
    {
        string[] names = new string[m_regions.Count];
        m_regions.Keys.CopyTo(names, 0);
        return names;
    }

    #endregion

    #region Pixels

    public void MarkTextureModified()
    {
        m_modified = true;
    }

    /// <summary>
    /// Uploads the pixel edits made since the last call; does nothing when there are none.
    /// </summary>
    public void ApplyModifications()
    {
        if (m_modified && texture != null)
        {
            texture.Apply();
            m_modified = false;
        }
    }

    /// <summary>
    /// Writes the texture as a PNG to the persistence path in the data folder. A texture without
    /// one, or a READ_ONLY one (display only or halved), is never written.
    /// </summary>
    public void SavePersistentTexture()
    {
        if (m_persistencePath == null || Access == AccessType.READ_ONLY || texture == null)
        {
            return;
        }
        RuntimeFileUtils.SaveToFile(texture.EncodeToPNG(), m_persistencePath, RuntimeFileUtils.Location.PERSISTENT);
        Instantiation = InstantiationType.PERSISTENT;
    }

    /// <summary>
    /// Throws away the edits: the source pixels (transparent if there is no source) are put back
    /// at the texture's present size, so its regions stay valid.
    /// </summary>
    public void ReloadSourceTexture()
    {
        Texture2D source = LoadSourceTexture();
        Color[] pixels;
        if (source != null)
        {
            pixels = Resample(GetAllPixels(source), source.width, source.height, texture.width, texture.height);
            Object.Destroy(source);
        }
        else
        {
            pixels = new Color[texture.width * texture.height];
        }
        texture.SetPixels(pixels);
        MarkTextureModified();
        Instantiation = InstantiationType.SOURCE;
    }

    /// <summary>
    /// Resamples the pixels (bilinear) to in_w by in_h, or only the part of the texture inside
    /// in_sourceRect when one is given. Regions made before keep their rectangles.
    /// </summary>
    public void ResampleTextureWithSize(int in_w, int in_h, Rect? in_sourceRect = null)
    {
        Rect rect = in_sourceRect ?? new Rect(0f, 0f, texture.width, texture.height);
        int sourceW = (int)rect.width;
        int sourceH = (int)rect.height;
        Color[] source = texture.GetPixels((int)rect.x, (int)rect.y, sourceW, sourceH);
        ResizeTexture(in_w, in_h, Resample(source, sourceW, sourceH, in_w, in_h));
        w = in_w;
        h = in_h;
        Scale = 1f;
    }

    public void ResampleTextureWithScale(float in_scaleX, float in_scaleY)
    {
        ResampleTextureWithSize(Mathf.Max(1, Mathf.RoundToInt(texture.width * in_scaleX)), Mathf.Max(1, Mathf.RoundToInt(texture.height * in_scaleY)));
    }

    /// <summary>
    /// Halves the texture to save memory and makes it READ_ONLY. The regions keep their texel
    /// rectangles and Scale keeps their UVs right, so it stays fit for display only. A second call
    /// does nothing.
    /// </summary>
    public void ConvertToHalfSizeReadOnly()
    {
        if (Scale < 1f)
        {
            return;
        }
        int halfW = Mathf.Max(1, texture.width / 2);
        int halfH = Mathf.Max(1, texture.height / 2);
        ResizeTexture(halfW, halfH, Resample(GetAllPixels(texture), texture.width, texture.height, halfW, halfH));
        ApplyModifications();
        Scale = (float)halfW / w;
        Access = AccessType.READ_ONLY;
    }

    /// <summary>
    /// Uploads pending edits and makes the texture READ_ONLY: shown, no longer saved.
    /// </summary>
    public void ConvertToDisplayOnly()
    {
        ApplyModifications();
        Access = AccessType.READ_ONLY;
    }

    /// <summary>
    /// Destroys the texture and forgets the regions; called by the service when the last owner
    /// lets go.
    /// </summary>
    public void Unload()
    {
        if (texture != null)
        {
            Object.Destroy(texture);
            texture = null;
        }
        m_regions.Clear();
        m_modified = false;
    }

    #endregion

    #region Loading

    private void SetTexture(Texture2D in_texture, InstantiationType in_instantiation)
    {
        texture = in_texture;
        w = in_texture.width;
        h = in_texture.height;
        Scale = 1f;
        Instantiation = in_instantiation;
    }

    private bool LoadPersistentTexture()
    {
        if (m_persistencePath == null || !RuntimeFileUtils.DoesFileExist(m_persistencePath, RuntimeFileUtils.Location.PERSISTENT))
        {
            return false;
        }
        byte[] data = RuntimeFileUtils.ReadFromBinaryFile(m_persistencePath, RuntimeFileUtils.Location.PERSISTENT);
        Texture2D loaded = new Texture2D(k_blankSize, k_blankSize);
        if (data == null || !loaded.LoadImage(data, false))
        {
            Object.Destroy(loaded);
            return false;
        }
        SetTexture(loaded, InstantiationType.PERSISTENT);
        return true;
    }

    /// <summary>
    /// A copy of the source asset, so edits never reach the shared asset; null when there is no
    /// source or it does not load.
    /// </summary>
    private Texture2D LoadSourceTexture()
    {
        if (string.IsNullOrEmpty(m_sourcePath))
        {
            return null;
        }
        Texture2D source = Resources.Load<Texture2D>(ToResourcePath(m_sourcePath));
        if (source == null || source.width <= 0 || source.height <= 0)
        {
            return null;
        }
        Texture2D copy = new Texture2D(source.width, source.height);
        copy.SetPixels(GetAllPixels(source));
        copy.Apply();
        return copy;
    }

    private static string ToResourcePath(string in_path)
    {
        for (int i = 0; i < k_sourceExtensions.Length; i++)
        {
            if (in_path.EndsWith(k_sourceExtensions[i], System.StringComparison.OrdinalIgnoreCase))
            {
                return in_path.Substring(0, in_path.Length - k_sourceExtensions[i].Length);
            }
        }
        return in_path;
    }

    private static Texture2D CreateFilledTexture(int in_w, int in_h, Color32 in_colour)
    {
        Texture2D filled = new Texture2D(in_w, in_h);
        Color32[] pixels = new Color32[in_w * in_h];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = in_colour;
        }
        filled.SetPixels32(0, 0, in_w, in_h, pixels);
        filled.Apply();
        return filled;
    }

    #endregion

    #region Resampling

    /// <summary>
    /// Resizes the texture in place, so materials showing it keep showing it.
    /// </summary>
    private void ResizeTexture(int in_w, int in_h, Color[] in_pixels)
    {
        texture.Resize(in_w, in_h);
        texture.SetPixels(in_pixels);
        MarkTextureModified();
    }

    private static Color[] GetAllPixels(Texture2D in_texture)
    {
        return in_texture.GetPixels(0, 0, in_texture.width, in_texture.height);
    }

    /// <summary>
    /// Bilinear resample of a row-major in_srcW by in_srcH array, sampling at pixel centres. At
    /// half size each result pixel is the mean of a 2x2 block.
    /// </summary>
    private static Color[] Resample(Color[] in_src, int in_srcW, int in_srcH, int in_dstW, int in_dstH)
    {
        Color[] dst = new Color[in_dstW * in_dstH];
        if (in_srcW <= 0 || in_srcH <= 0)
        {
            return dst;
        }
        float stepX = (float)in_srcW / in_dstW;
        float stepY = (float)in_srcH / in_dstH;
        for (int y = 0; y < in_dstH; y++)
        {
            float fy = Mathf.Clamp((y + 0.5f) * stepY - 0.5f, 0f, in_srcH - 1);
            int y0 = (int)fy;
            int y1 = Mathf.Min(y0 + 1, in_srcH - 1);
            float ty = fy - y0;
            for (int x = 0; x < in_dstW; x++)
            {
                float fx = Mathf.Clamp((x + 0.5f) * stepX - 0.5f, 0f, in_srcW - 1);
                int x0 = (int)fx;
                int x1 = Mathf.Min(x0 + 1, in_srcW - 1);
                float tx = fx - x0;
                Color bottom = Color.LerpUnclamped(in_src[y0 * in_srcW + x0], in_src[y0 * in_srcW + x1], tx);
                Color top = Color.LerpUnclamped(in_src[y1 * in_srcW + x0], in_src[y1 * in_srcW + x1], tx);
                dst[y * in_dstW + x] = Color.LerpUnclamped(bottom, top, ty);
            }
        }
        return dst;
    }

    #endregion
}
