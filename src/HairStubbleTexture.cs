/*
 * Keeps a paintable texture built from a pattern area and a saved-paint area stacked in one
 * texture, plus the target display area that is passed in. The constructor creates or loads the
 * texture through the texture service and lays out the areas. Initialize then fills the display
 * from the pattern or restores it from the saved paint. Colour and Alpha stamp a brush around a uv
 * point: they write into the saving area from the pattern, then copy the result into the display.
 * GetAverageColour samples the display, and Save persists the texture.
 */
using UnityEngine;
using LordeRix;

public class HairStubbleTexture
{
    private	const string k_regionPattern = "pattern";
    private	const string k_regionColor = "color";
    private	const string k_regionSaving = "saving";

    //-------------------------------------------------------------------------
    private static int m_nextSerial = 0;
    private	int m_serial;

    //-------------------------------------------------------------------------
    public int Width { get; private set; }
    public int Height { get; private set; }
    private CustomisableTexture	m_texture;
    public CustomisableTexture Texture { get { return(m_texture); } }
    public float TextureScale { get; private set; }
    public bool DisplayOnly { get; private set; }

    //-------------------------------------------------------------------------
    private TextureRegion.Brush	m_alphaBrush;
    private TextureRegion.Brush	m_colorBrush;
    private TextureRegion m_pattern;
    private TextureRegion m_display;
    private TextureRegion m_saving;

    //-------------------------------------------------------------------------
    public HairStubbleTexture(string in_sourcePath, string in_persistencePath, TextureRegion in_targetRegion, bool in_displayOnly)
    {
        m_serial = m_nextSerial++;
        TextureScale = 1f;
        DisplayOnly = in_displayOnly;
        Width = in_targetRegion.w;
        Height = in_targetRegion.h;
        CustomisableTextureService texture_service = GlobalDirector.Service<CustomisableTextureService>();
        string name = System.IO.Path.GetFileNameWithoutExtension(in_persistencePath);
        m_texture = texture_service.CreateOrLoadCustomisableTexture(GetLabelForReference(), name,
            in_sourcePath, in_persistencePath, CustomisableTexture.AccessType.READ_WRITE);
        // The texture must be Width by twice Height so the pattern and saving areas fit one above
        // the other, e.g. a 64x32 target needs a 64x64 texture.
        if (m_texture.w != Width || m_texture.h != Height * 2)
        {
            m_texture.ResampleTextureWithSize(Width, Height * 2);
        }
        if (DisplayOnly)
        {
            // The conversion happens before the regions are created.
            m_texture.ConvertToDisplayOnly();
        }
        m_pattern = m_texture.CreateRegion(0, 0, Width, Height, k_regionPattern, false);
        m_saving = m_texture.CreateRegion(0, Height, Width, Height, k_regionSaving, false);
        m_display = in_targetRegion;
        m_display.spine = true;
        m_alphaBrush = TextureRegion.GenerateRoundBrush(96, m_display.h, 48f, 48f, 1f, 1f, false);
        m_colorBrush = TextureRegion.GenerateRoundBrush(96, m_display.h, 24f, 48f, 1f, 1f, false);

        // GameObject.Find only finds active objects; when one exists, it shows the whole texture,
        // both areas included.
        GameObject debug_obj = GameObject.Find("DebugDisplay-Stubble");
        if (debug_obj != null)
        {
            debug_obj.GetComponent<UnityEngine.UI.RawImage>().texture = m_texture.texture;
        }
    }

    //-------------------------------------------------------------------------
    private string GetLabelForReference()
    {
        // The same label is used when the texture is created and in UnloadTextures, so the
        // reference removed is the one this instance took.
        return("HairStubbleTexture" + m_serial.ToString());
    }

    public void AddReferenceToTextures(string in_label)
    {
        CustomisableTextureService texture_service = GlobalDirector.Service<CustomisableTextureService>();
        // UnloadTextures removes only the serial-based label, not labels added here.
        texture_service.AddTextureReference(m_texture, in_label);
    }

    public void ConvertToDisplayOnly()
    {
        if (DisplayOnly == false)
        {
            DisplayOnly = true;
            m_texture.ConvertToDisplayOnly();
        }
    }

    public void UnloadTextures()
    {
        CustomisableTextureService texture_service = GlobalDirector.Service<CustomisableTextureService>();
        texture_service.RemoveTextureReference(m_texture, GetLabelForReference());
        // After this call, Save and ConvertToDisplayOnly dereference a null field.
        m_texture = null;
    }

    public void Initialize(Color[] initColour, bool forceNew)
    {
        // A display-only texture skips all region preparation here.
        if (DisplayOnly == true)
        {
            return;
        }
        m_pattern.PrepareDefaultWorkRegion();
        m_saving.PrepareDefaultWorkRegion();
        // as the array regions are plonked onto the region on the spine object
        // they need to be flipped
        if (forceNew == true || m_texture.Instantiation == CustomisableTexture.InstantiationType.NEW)
		{
            m_display.PrepareDefaultWorkRegion();
            // Each pattern pixel indexes into initColour; the display and the saving area get the
            // same fill.
            m_display.ColorIndexedFill(m_pattern, initColour);
            m_display.PushWorkArray();
            m_saving.ColorIndexedFill(m_pattern, initColour);
            m_saving.PushWorkArray();
        }
        else
        {
            // The vertical origin is inverted, e.g. TexHeight 512, y 100 and h 32 put the copy at
            // row 380.
            m_display.BlitArray(m_saving.GetWorkArray(), m_display.x, m_display.TexHeight - m_display.y - m_display.h, m_display.w, m_display.h);
            m_display.PushWorkArray();
            m_display.PrepareDefaultWorkRegion();
        }
    }

    public void Colour(Color[] in_palette, Vector2 in_uvs)
    {
        // The brush height is the display height, so half_brush_h is half of Height.
        int half_brush_w = m_colorBrush.w >> 1;
        int half_brush_h = m_colorBrush.h >> 1;
        int x = Mathf.FloorToInt(in_uvs.x * this.Width);
        int int_in_x_left = x - half_brush_w;
        int int_in_x_right = x + half_brush_w;
        int y = Mathf.FloorToInt(in_uvs.y * this.Height);
        int int_in_y_top = y - half_brush_h;
        int int_in_y_bottom = y + half_brush_h;
        // The brush rectangle is clipped to the texture area. With Width 128, a brush width of 96
        // and uv x 0.1, x is 12, so int_in_x_left is -36, int_in_x_right is 60, and the clipped
        // span is 0 to 60.
        int x_left = Mathf.Clamp(int_in_x_left, 0, this.Width);
        int x_right = Mathf.Clamp(int_in_x_right, 0, this.Width);
        int y_top = Mathf.Clamp(int_in_y_top, 0, this.Height);
        int y_bottom = Mathf.Clamp(int_in_y_bottom, 0, this.Height);
        // The same clipped rectangle is prepared in all three regions, so the brush reads and
        // writes matching pixels.
        m_pattern.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        m_display.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        m_saving.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        // The last two arguments are zero or negative, e.g. -36 above. They are how far the
        // brush's top-left corner lies outside the clipped rectangle.
        m_saving.ColorIndexPersistantAlphaBrush(m_pattern, in_palette, m_colorBrush, int_in_x_left - x_left, int_in_y_top - y_top);
        // The saving area is painted first because the display copies its result from it;
        // reversing the order would show stale paint.
        m_display.ArrayBrush(m_saving, m_colorBrush, int_in_x_left - x_left, int_in_y_top - y_top);
        // Both edited work areas are pushed only after both brush calls.
        m_display.PushWorkArray();
        m_saving.PushWorkArray();
    }

    public void Alpha(float in_alpha, Vector2 in_uvs)
    {
        // This mirrors Colour but uses the alpha brush and writes alpha masked by the pattern
        // instead of palette colours.
        int half_brush_w = m_alphaBrush.w >> 1;
        int half_brush_h = m_alphaBrush.h >> 1;
        int x = Mathf.FloorToInt(in_uvs.x * this.Width);
        int int_in_x_left = x - half_brush_w;
        int int_in_x_right = x + half_brush_w;
        int y = Mathf.FloorToInt(in_uvs.y * this.Height);
        int int_in_y_top = y - half_brush_h;
        int int_in_y_bottom = y + half_brush_h;
        int x_left = Mathf.Clamp(int_in_x_left, 0, this.Width);
        int x_right = Mathf.Clamp(int_in_x_right, 0, this.Width);
        int y_top = Mathf.Clamp(int_in_y_top, 0, this.Height);
        int y_bottom = Mathf.Clamp(int_in_y_bottom, 0, this.Height);
        m_pattern.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        m_display.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        m_saving.PrepareWorkRegion(x_left, y_top, x_right - x_left, y_bottom - y_top);
        m_saving.AlphaMaskedBrush(m_pattern, in_alpha, m_alphaBrush, int_in_x_left - x_left, int_in_y_top - y_top);
        m_display.ArrayBrush(m_saving, m_alphaBrush, int_in_x_left - x_left, int_in_y_top - y_top);
        m_display.PushWorkArray();
        m_saving.PushWorkArray();
    }

    public Color GetAverageColour(Vector2 in_uvs)
    {
        // The window spans x-2 to x+2, at most 4 by 4 pixels; at an edge it shrinks, e.g. x=0
        // gives a width of 2.
        int x = Mathf.FloorToInt(in_uvs.x * this.Width);
        int x_left = x - 2;
        int x_right = x + 2;
        int y = Mathf.FloorToInt(in_uvs.y * this.Height);
        int y_top = y - 2;
        int y_bottom = y + 2;
        int left = Mathf.Clamp(x_left, 0, this.Width);
        int right = Mathf.Clamp(x_right, 0, this.Width);
        int top = Mathf.Clamp(y_top, 0, this.Height);
        int bottom = Mathf.Clamp(y_bottom, 0, this.Height);
        // The sample is read from the display area, not the saving area.
        m_display.PrepareWorkRegion(left, top, right - left, bottom - top);
        Color out_colour = m_display.GetAverageColour();
        // Alpha becomes 0 or 1, e.g. 0.04 gives 0 and 0.06 gives 1.
        out_colour.a = out_colour.a > 0.05f ? 1f : 0f;
        return(out_colour);
    }

    public void Save()
    {
        m_texture.SavePersistentTexture();
    }
}
