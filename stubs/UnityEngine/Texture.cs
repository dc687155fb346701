// Stand-in for UnityEngine (Unity engine): textures (Texture, Texture2D with a real pixel array and PNG codec, RenderTexture) and Sprite.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>Pixel formats of a Texture2D (Unity's numbers).</summary>
    public enum TextureFormat
    {
        /// <summary>
        /// Unity's TextureFormat has many more members; this stub keeps four, with Unity's numbers,
        /// and any value outside them is stored and laid out as four-byte RGBA by the Texture2D
        /// code below.
        /// </summary>
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    /// <summary>Pixel formats of a RenderTexture.</summary>
    public enum RenderTextureFormat
    {
        /// <summary>
        /// Unity defines many more render texture formats; only ARGB32 is here, and the
        /// RenderTexture in this stub never keeps the format it is asked for.
        /// </summary>
        ARGB32 = 0
    }

    /// <summary>Colour space conversion of a RenderTexture.</summary>
    public enum RenderTextureReadWrite
    {
        /// <summary>
        /// Unity also offers Linear and sRGB here; GetTemporary in this stub ignores the argument,
        /// so no colour space conversion ever happens.
        /// </summary>
        Default = 0
    }

    /// <summary>
    /// Base class of the textures.
    /// </summary>
    public class Texture : Object
    {
        internal Texture()
        {
        }

        public virtual int width
        {
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// A texture with a real pixel array, bottom row first as in Unity. Pixels are kept as 8-bit
    /// channels, and a format without some channel reads it as full (RGB24: alpha 1; Alpha8: white).
    /// </summary>
    public class Texture2D : Texture
    {
        private const int k_placeholderSize = 4;

        private int m_width;
        private int m_height;
        private TextureFormat m_format;
        private Color32[] m_pixels;

        /// <summary>A blank placeholder (for Resources loads of art that is not in the project).</summary>
        internal Texture2D() : this(k_placeholderSize, k_placeholderSize)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// mipChain and linear are ignored: the stub keeps a single level of pixels and no colour
        /// space, whereas Unity builds a mip chain when mipChain is true and treats a linear
        /// texture's data without sRGB conversion.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_format = textureFormat;
            m_pixels = new Color32[m_width * m_height];
            Fill(new Color32(0, 0, 0, 0));
        }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Unity clamps or repeats out-of-range coordinates according to the texture's wrap
            // mode; this stub drops the write instead.
            if (x < 0 || y < 0 || x >= m_width || y >= m_height)
            {
                return;
            }
            m_pixels[y * m_width + x] = ToStored(color);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] l_colors = new Color[blockWidth * blockHeight];
            for (int l_row = 0; l_row < blockHeight; l_row++)
            {
                int l_source = (y + l_row) * m_width + x;
                int l_target = l_row * blockWidth;
                for (int l_column = 0; l_column < blockWidth; l_column++)
                {
                    l_colors[l_target + l_column] = m_pixels[l_source + l_column];
                }
            }
            return l_colors;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_width, m_height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckArray(colors == null ? -1 : colors.Length, blockWidth * blockHeight);
            for (int l_row = 0; l_row < blockHeight; l_row++)
            {
                int l_target = (y + l_row) * m_width + x;
                int l_source = l_row * blockWidth;
                for (int l_column = 0; l_column < blockWidth; l_column++)
                {
                    m_pixels[l_target + l_column] = ToStored(colors[l_source + l_column]);
                }
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_pixels.Clone();
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckArray(colors == null ? -1 : colors.Length, blockWidth * blockHeight);
            for (int l_row = 0; l_row < blockHeight; l_row++)
            {
                int l_target = (y + l_row) * m_width + x;
                int l_source = l_row * blockWidth;
                for (int l_column = 0; l_column < blockWidth; l_column++)
                {
                    m_pixels[l_target + l_column] = ToStored(colors[l_source + l_column]);
                }
            }
        }

        /// <summary>Changes the size; the pixels are blank afterwards (Unity leaves them undefined).</summary>
        public bool Resize(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                return false;
            }
            m_width = width;
            m_height = height;
            m_pixels = new Color32[m_width * m_height];
            Fill(new Color32(0, 0, 0, 0));
            return true;
        }

        /// <summary>Uploads to the GPU in Unity; the pixel array is already the texture here.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies a block of the active RenderTexture (or of the screen, which shows nothing and
        /// reads as opaque black) into this texture at (destX, destY).
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture l_active = RenderTexture.active;
            int l_sourceX = (int)source.x;
            int l_sourceY = (int)source.y;
            int l_width = (int)source.width;
            int l_height = (int)source.height;
            for (int l_row = 0; l_row < l_height; l_row++)
            {
                int l_targetY = destY + l_row;
                if (l_targetY < 0 || l_targetY >= m_height)
                {
                    continue;
                }
                for (int l_column = 0; l_column < l_width; l_column++)
                {
                    int l_targetX = destX + l_column;
                    if (l_targetX < 0 || l_targetX >= m_width)
                    {
                        continue;
                    }
                    Color32 l_colour = l_active != null
                        ? l_active.GetStoredPixel(l_sourceX + l_column, l_sourceY + l_row)
                        : new Color32(0, 0, 0, 255);
                    m_pixels[l_targetY * m_width + l_targetX] = ToStored(l_colour);
                }
            }
        }

        /// <summary>The pixels in the format's own byte layout, bottom row first.</summary>
        public byte[] GetRawTextureData()
        {
            int l_bytesPerPixel = BytesPerPixel(m_format);
            byte[] l_data = new byte[m_pixels.Length * l_bytesPerPixel];
            for (int i = 0; i < m_pixels.Length; i++)
            {
                Color32 l_pixel = m_pixels[i];
                int l_offset = i * l_bytesPerPixel;
                switch (m_format)
                {
                    case TextureFormat.Alpha8:
                        l_data[l_offset] = l_pixel.a;
                        break;
                    case TextureFormat.RGB24:
                        l_data[l_offset] = l_pixel.r;
                        l_data[l_offset + 1] = l_pixel.g;
                        l_data[l_offset + 2] = l_pixel.b;
                        break;
                    case TextureFormat.ARGB32:
                        l_data[l_offset] = l_pixel.a;
                        l_data[l_offset + 1] = l_pixel.r;
                        l_data[l_offset + 2] = l_pixel.g;
                        l_data[l_offset + 3] = l_pixel.b;
                        break;
                    default:
                        l_data[l_offset] = l_pixel.r;
                        l_data[l_offset + 1] = l_pixel.g;
                        l_data[l_offset + 2] = l_pixel.b;
                        l_data[l_offset + 3] = l_pixel.a;
                        break;
                }
            }
            return l_data;
        }

        /// <summary>A PNG of the pixels: RGB for RGB24, RGBA otherwise. Null for an empty texture.</summary>
        public byte[] EncodeToPNG()
        {
            if (m_width <= 0 || m_height <= 0)
            {
                return null;
            }
            return PngCodec.Encode(m_width, m_height, m_pixels, m_format != TextureFormat.RGB24);
        }

        /// <summary>
        /// Replaces the texture with a decoded PNG (8-bit RGB or RGBA, not interlaced); the size
        /// follows the image. Returns false, leaving the texture as it was, for any other data.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int l_width;
            int l_height;
            bool l_hasAlpha;
            Color32[] l_pixels = PngCodec.Decode(data, out l_width, out l_height, out l_hasAlpha);
            if (l_pixels == null)
            {
                return false;
            }
            m_width = l_width;
            m_height = l_height;
            m_format = l_hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_pixels = l_pixels;
            return true;
        }

        private void Fill(Color32 in_colour)
        {
            Color32 l_stored = ToStored(in_colour);
            for (int i = 0; i < m_pixels.Length; i++)
            {
                m_pixels[i] = l_stored;
            }
        }

        private Color32 ToStored(Color32 in_colour)
        {
            switch (m_format)
            {
                case TextureFormat.RGB24:
                    return new Color32(in_colour.r, in_colour.g, in_colour.b, 255);
                case TextureFormat.Alpha8:
                    return new Color32(255, 255, 255, in_colour.a);
                default:
                    return in_colour;
            }
        }

        private void CheckBlock(int in_x, int in_y, int in_width, int in_height)
        {
            if (in_x < 0 || in_y < 0 || in_width < 0 || in_height < 0 || in_x + in_width > m_width || in_y + in_height > m_height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + in_x + ", " + in_y + ", " + in_width + ", " + in_height + ") for a " + m_width + "x" + m_height + " texture");
            }
        }

        private static void CheckArray(int in_length, int in_needed)
        {
            if (in_length < in_needed)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
        }

        private static int BytesPerPixel(TextureFormat in_format)
        {
            switch (in_format)
            {
                case TextureFormat.Alpha8:
                    return 1;
                case TextureFormat.RGB24:
                    return 3;
                default:
                    return 4;
            }
        }
    }

    /// <summary>
    /// A render target. Camera.Render clears it to the camera's background colour (there is no art
    /// to draw), and Texture2D.ReadPixels reads it back.
    /// </summary>
    public class RenderTexture : Texture
    {
        private static RenderTexture s_active;

        private int m_width;
        private int m_height;
        private Color32[] m_pixels;

        internal RenderTexture(int in_width, int in_height)
        {
            m_width = Math.Max(0, in_width);
            m_height = Math.Max(0, in_height);
            m_pixels = new Color32[m_width * m_height];
        }

        public static RenderTexture active
        {
            get { return s_active; }
            set { s_active = value; }
        }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        /// <summary>
        /// Unity hands out textures from a pool and honours the depth buffer, format, colour space
        /// and antialiasing arguments; this stub ignores all of those and makes a new,
        /// transparent-black texture on every call, so a caller never gets back a texture it
        /// released earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing = 1)
        {
            return new RenderTexture(width, height);
        }

        /// <summary>
        /// Unity returns the texture to its pool for reuse; nothing is pooled here, and the only
        /// effect is that active goes back to null when it was this texture.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (s_active == temp)
            {
                s_active = null;
            }
        }

        internal void Clear(Color32 in_colour)
        {
            for (int i = 0; i < m_pixels.Length; i++)
            {
                m_pixels[i] = in_colour;
            }
        }

        internal Color32 GetStoredPixel(int in_x, int in_y)
        {
            if (in_x < 0 || in_y < 0 || in_x >= m_width || in_y >= m_height)
            {
                return new Color32(0, 0, 0, 0);
            }
            return m_pixels[in_y * m_width + in_x];
        }
    }

    /// <summary>
    /// A rectangle of a texture drawn as a 2D image. Sprites of art that is not in the project are
    /// blank placeholders.
    /// </summary>
    public class Sprite : Object
    {
        private const int k_placeholderSize = 4;

        private Texture2D m_texture;
        private Rect m_rect;
        private Vector2 m_pivot;
        private float m_pixelsPerUnit;

        /// <summary>A blank placeholder: a blank 4x4 texture at 4 pixels a unit (one unit square, centred).</summary>
        internal Sprite() : this(new Texture2D(k_placeholderSize, k_placeholderSize), new Rect(0f, 0f, k_placeholderSize, k_placeholderSize), new Vector2(0.5f, 0.5f), k_placeholderSize)
        {
        }

        private Sprite(Texture2D in_texture, Rect in_rect, Vector2 in_pivot, float in_pixelsPerUnit)
        {
            m_texture = in_texture;
            m_rect = in_rect;
            m_pivot = in_pivot;
            m_pixelsPerUnit = in_pixelsPerUnit;
        }

        /// <summary>Makes a sprite of a texture rectangle; pivot is normalised (0.5, 0.5 is the centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture
        {
            get { return m_texture; }
        }

        public Rect rect
        {
            get { return m_rect; }
        }

        public Rect textureRect
        {
            get { return m_rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_pixelsPerUnit; }
        }

        /// <summary>The sprite's box in its own space, in units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 l_size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0.2f);
                Vector3 l_center = new Vector3((0.5f - m_pivot.x) * l_size.x, (0.5f - m_pivot.y) * l_size.y, 0f);
                return new Bounds(l_center, l_size);
            }
        }
    }

    /// <summary>CRC-32 (as in PNG and zlib), also Unity's hash of animator names.</summary>
    internal static class Crc32
    {
        private static readonly uint[] s_table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] l_table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint l_c = n;
                for (int k = 0; k < 8; k++)
                {
                    l_c = (l_c & 1) != 0 ? 0xEDB88320u ^ (l_c >> 1) : l_c >> 1;
                }
                l_table[n] = l_c;
            }
            return l_table;
        }

        internal static uint Update(uint in_crc, byte[] in_data, int in_offset, int in_count)
        {
            uint l_c = in_crc;
            for (int i = in_offset; i < in_offset + in_count; i++)
            {
                l_c = s_table[(l_c ^ in_data[i]) & 0xFF] ^ (l_c >> 8);
            }
            return l_c;
        }

        internal static uint Compute(byte[] in_data)
        {
            return Update(0xFFFFFFFFu, in_data, 0, in_data.Length) ^ 0xFFFFFFFFu;
        }
    }

    /// <summary>The PNG writer and reader behind EncodeToPNG and LoadImage (8-bit RGB/RGBA, no interlace).</summary>
    internal static class PngCodec
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(int in_width, int in_height, Color32[] in_pixels, bool in_alpha)
        {
            int l_channels = in_alpha ? 4 : 3;
            int l_stride = in_width * l_channels + 1;
            byte[] l_raw = new byte[l_stride * in_height];
            for (int l_row = 0; l_row < in_height; l_row++)
            {
                // PNG rows go top to bottom; Unity's go bottom to top.
                int l_sourceRow = in_height - 1 - l_row;
                int l_offset = l_row * l_stride;
                l_raw[l_offset++] = 0;
                for (int l_column = 0; l_column < in_width; l_column++)
                {
                    Color32 l_pixel = in_pixels[l_sourceRow * in_width + l_column];
                    l_raw[l_offset++] = l_pixel.r;
                    l_raw[l_offset++] = l_pixel.g;
                    l_raw[l_offset++] = l_pixel.b;
                    if (in_alpha)
                    {
                        l_raw[l_offset++] = l_pixel.a;
                    }
                }
            }

            byte[] l_compressed;
            using (MemoryStream l_buffer = new MemoryStream())
            {
                using (ZLibStream l_zlib = new ZLibStream(l_buffer, CompressionLevel.Optimal, true))
                {
                    l_zlib.Write(l_raw, 0, l_raw.Length);
                }
                l_compressed = l_buffer.ToArray();
            }

            using (MemoryStream l_png = new MemoryStream())
            {
                l_png.Write(s_signature, 0, s_signature.Length);
                byte[] l_header = new byte[13];
                WriteInt(l_header, 0, in_width);
                WriteInt(l_header, 4, in_height);
                l_header[8] = 8;
                l_header[9] = (byte)(in_alpha ? 6 : 2);
                l_header[10] = 0;
                l_header[11] = 0;
                l_header[12] = 0;
                WriteChunk(l_png, "IHDR", l_header);
                WriteChunk(l_png, "IDAT", l_compressed);
                WriteChunk(l_png, "IEND", new byte[0]);
                return l_png.ToArray();
            }
        }

        /// <summary>The pixels bottom row first, or null when the data is not a PNG this reads.</summary>
        internal static Color32[] Decode(byte[] in_data, out int out_width, out int out_height, out bool out_hasAlpha)
        {
            out_width = 0;
            out_height = 0;
            out_hasAlpha = false;
            if (in_data == null || in_data.Length < s_signature.Length)
            {
                return null;
            }
            for (int i = 0; i < s_signature.Length; i++)
            {
                if (in_data[i] != s_signature[i])
                {
                    return null;
                }
            }

            int l_width = 0;
            int l_height = 0;
            int l_colourType = -1;
            bool l_ended = false;
            MemoryStream l_idat = new MemoryStream();
            int l_position = s_signature.Length;
            while (l_position + 12 <= in_data.Length)
            {
                int l_length = ReadInt(in_data, l_position);
                if (l_length < 0 || l_position + 12 + l_length > in_data.Length)
                {
                    return null;
                }
                string l_type = System.Text.Encoding.ASCII.GetString(in_data, l_position + 4, 4);
                int l_dataStart = l_position + 8;
                uint l_expectedCrc = (uint)ReadInt(in_data, l_dataStart + l_length);
                uint l_crc = Crc32.Update(0xFFFFFFFFu, in_data, l_position + 4, l_length + 4) ^ 0xFFFFFFFFu;
                if (l_crc != l_expectedCrc)
                {
                    return null;
                }
                if (l_type == "IHDR")
                {
                    if (l_length != 13)
                    {
                        return null;
                    }
                    l_width = ReadInt(in_data, l_dataStart);
                    l_height = ReadInt(in_data, l_dataStart + 4);
                    int l_bitDepth = in_data[l_dataStart + 8];
                    l_colourType = in_data[l_dataStart + 9];
                    int l_compression = in_data[l_dataStart + 10];
                    int l_filter = in_data[l_dataStart + 11];
                    int l_interlace = in_data[l_dataStart + 12];
                    if (l_bitDepth != 8 || (l_colourType != 2 && l_colourType != 6) || l_compression != 0 || l_filter != 0 || l_interlace != 0)
                    {
                        return null;
                    }
                    if (l_width <= 0 || l_height <= 0 || (long)l_width * l_height > 64L * 1024 * 1024)
                    {
                        return null;
                    }
                }
                else if (l_type == "IDAT")
                {
                    l_idat.Write(in_data, l_dataStart, l_length);
                }
                else if (l_type == "IEND")
                {
                    l_ended = true;
                    break;
                }
                l_position += 12 + l_length;
            }
            if (!l_ended || l_colourType < 0)
            {
                return null;
            }

            int l_channels = l_colourType == 6 ? 4 : 3;
            int l_stride = l_width * l_channels;
            byte[] l_raw = new byte[(l_stride + 1) * l_height];
            try
            {
                l_idat.Position = 0;
                using (ZLibStream l_zlib = new ZLibStream(l_idat, CompressionMode.Decompress))
                {
                    int l_read = 0;
                    while (l_read < l_raw.Length)
                    {
                        int l_count = l_zlib.Read(l_raw, l_read, l_raw.Length - l_read);
                        if (l_count <= 0)
                        {
                            return null;
                        }
                        l_read += l_count;
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }

            byte[] l_previous = new byte[l_stride];
            byte[] l_current = new byte[l_stride];
            Color32[] l_pixels = new Color32[l_width * l_height];
            for (int l_row = 0; l_row < l_height; l_row++)
            {
                int l_offset = l_row * (l_stride + 1);
                int l_filterType = l_raw[l_offset];
                Array.Copy(l_raw, l_offset + 1, l_current, 0, l_stride);
                if (!Unfilter(l_filterType, l_current, l_previous, l_channels))
                {
                    return null;
                }
                int l_targetRow = l_height - 1 - l_row;
                for (int l_column = 0; l_column < l_width; l_column++)
                {
                    int l_index = l_column * l_channels;
                    byte l_alpha = l_channels == 4 ? l_current[l_index + 3] : (byte)255;
                    l_pixels[l_targetRow * l_width + l_column] = new Color32(l_current[l_index], l_current[l_index + 1], l_current[l_index + 2], l_alpha);
                }
                byte[] l_swap = l_previous;
                l_previous = l_current;
                l_current = l_swap;
            }
            out_width = l_width;
            out_height = l_height;
            out_hasAlpha = l_channels == 4;
            return l_pixels;
        }

        private static bool Unfilter(int in_filterType, byte[] in_row, byte[] in_previous, int in_bytesPerPixel)
        {
            for (int i = 0; i < in_row.Length; i++)
            {
                int l_left = i >= in_bytesPerPixel ? in_row[i - in_bytesPerPixel] : 0;
                int l_up = in_previous[i];
                int l_upLeft = i >= in_bytesPerPixel ? in_previous[i - in_bytesPerPixel] : 0;
                int l_add;
                switch (in_filterType)
                {
                    case 0:
                        l_add = 0;
                        break;
                    case 1:
                        l_add = l_left;
                        break;
                    case 2:
                        l_add = l_up;
                        break;
                    case 3:
                        l_add = (l_left + l_up) / 2;
                        break;
                    case 4:
                        l_add = Paeth(l_left, l_up, l_upLeft);
                        break;
                    default:
                        return false;
                }
                in_row[i] = (byte)(in_row[i] + l_add);
            }
            return true;
        }

        private static int Paeth(int in_a, int in_b, int in_c)
        {
            int l_p = in_a + in_b - in_c;
            int l_pa = Math.Abs(l_p - in_a);
            int l_pb = Math.Abs(l_p - in_b);
            int l_pc = Math.Abs(l_p - in_c);
            if (l_pa <= l_pb && l_pa <= l_pc)
            {
                return in_a;
            }
            return l_pb <= l_pc ? in_b : in_c;
        }

        private static void WriteChunk(Stream in_stream, string in_type, byte[] in_data)
        {
            byte[] l_length = new byte[4];
            WriteInt(l_length, 0, in_data.Length);
            in_stream.Write(l_length, 0, 4);
            byte[] l_typeAndData = new byte[4 + in_data.Length];
            System.Text.Encoding.ASCII.GetBytes(in_type, 0, 4, l_typeAndData, 0);
            Array.Copy(in_data, 0, l_typeAndData, 4, in_data.Length);
            in_stream.Write(l_typeAndData, 0, l_typeAndData.Length);
            byte[] l_crc = new byte[4];
            WriteInt(l_crc, 0, (int)Crc32.Compute(l_typeAndData));
            in_stream.Write(l_crc, 0, 4);
        }

        private static void WriteInt(byte[] in_buffer, int in_offset, int in_value)
        {
            in_buffer[in_offset] = (byte)(in_value >> 24);
            in_buffer[in_offset + 1] = (byte)(in_value >> 16);
            in_buffer[in_offset + 2] = (byte)(in_value >> 8);
            in_buffer[in_offset + 3] = (byte)in_value;
        }

        private static int ReadInt(byte[] in_buffer, int in_offset)
        {
            return (in_buffer[in_offset] << 24) | (in_buffer[in_offset + 1] << 16) | (in_buffer[in_offset + 2] << 8) | in_buffer[in_offset + 3];
        }
    }
}
