/*
 * Edits a rectangle of a CustomisableTexture's pixels through a cached Color array rather than
 * touching the texture per pixel. PrepareWorkRegion chooses a sub-rectangle and pulls its pixels
 * into m_workArray. Brush, fill and composite methods change that array and set m_workModified.
 * PushWorkArray writes the array back with SetPixels and calls MarkTextureModified on the owning
 * texture. When spine is set, rows are addressed from the top edge (texture.height - y - h). Many
 * methods index other regions' work arrays by the same pixel index, so those regions must be
 * prepared first with a matching layout.
 */
using UnityEngine;
using System;
using LordeRix;

#pragma warning disable 0219

/// <summary>
/// Class for storing information about a particular region within a CustomisableTexture;
/// </summary>
public class TextureRegion
{
	public string name;
	/// <summary>
	/// x and y locate the region's corner and w/h give its size, all in texture pixels; with spine
	/// set, y counts down from the top edge of the texture.
	/// </summary>
	public int x;
	public int y;
	public int w;
	public int h;
	/// <summary>
	/// Read only by the full-region blits: when set, they write a block h wide and w tall instead
	/// of w wide and h tall.
	/// </summary>
	public bool rotated;
	/// <summary>
	/// Selects top-down row addressing in UVs, PullWorkArray and PushWorkArray.
	/// </summary>
	public bool spine;

	/// <summary>
	/// The sub-rectangle starts as the whole region, so pushes and brushes cover all of it until
	/// PrepareWorkRegion narrows it. in_texture must not be null, because its w and h are read
	/// here.
	/// </summary>
	public TextureRegion(string in_name, CustomisableTexture in_texture, int in_x, int in_y, int in_w, int in_h, bool in_readOnly = false, bool in_rotated = false)
	{
		name = in_name;
		x = in_x;
		y = in_y;
		w = in_w;
		h = in_h;
		rotated = in_rotated;
		m_texture = in_texture;

		m_subX = 0;
		m_subY = 0;
		m_subW = w;
		m_subH = h;

		// Snapshots of the texture's w and h taken at construction; later changes to the texture
		// are not reflected.
		TexWidth = m_texture.w;
		TexHeight = m_texture.h;
	}

	/// <summary>
	/// Normalised rectangle: pixel values are multiplied by Scale and divided by the real texture
	/// size. With Scale 1 on a 1000-wide texture, x=100 gives 0.1. A missing texture yields an
	/// all-zero Rect.
	/// </summary>
	public Rect UVs //eg. x:0.3, y:0.4,  w:0.1,  h:0.15 etc.
	{
		get
		{
			if (m_texture == null)
				return new Rect();

			// Spine regions flip y. On a 1024-high texture with Scale 1, y=0 and h=256 give a UV y
			// of (1024-0-256)/1024 = 0.75.
			if (spine)
			{
				return new Rect(	x * m_texture.Scale / m_texture.texture.width,
									(m_texture.texture.height-y-h) * m_texture.Scale / m_texture.texture.height,
									w * m_texture.Scale / m_texture.texture.width, 
									h * m_texture.Scale / m_texture.texture.height);
			}
			else
			{
				return new Rect(	x * m_texture.Scale / m_texture.texture.width,
									y * m_texture.Scale / m_texture.texture.height, 
									w * m_texture.Scale / m_texture.texture.width, 
									h * m_texture.Scale / m_texture.texture.height);
			}
		}
	}

	public int TexWidth
	{
		get;
		private set;
	}

	public int TexHeight
	{
		get;
		private set;
	}

	/// <summary>
	/// Averages every channel, alpha included, over the current work array, so a region must be
	/// prepared first. Red (1,0,0,1) and clear (0,0,0,0) average to (0.5,0,0,0.5). An empty array
	/// returns Color.clear.
	/// </summary>
	public Color GetAverageColour()
	{
		Color average = Color.clear;

		if (m_workArray.Length > 0)
		{
			for (int i=0; i<m_workArray.Length; ++i)
			{
				average += m_workArray[i];
			}

			average /= m_workArray.Length;
		}

		return average;
	}

	/// <summary>
	/// Only moves the target rectangle, given relative to the region corner; nothing is re-read.
	/// BlitInternal relies on this to redirect a push to a different place.
	/// </summary>
	public void SetSubRegion(int in_x, int in_y, int in_w, int in_h)
	{
		m_subX = in_x;
		m_subY = in_y;
		m_subW = in_w;
		m_subH = in_h;
	}

	/// <summary>
	/// Each value is scaled by the region's w or h and floored. On a 200-wide region, 0.25 becomes
	/// 50.
	/// </summary>
	public void SetSubRegionNormalized(float in_x, float in_y, float in_w, float in_h)
	{
		m_subX = NormalizedFloatToPixelX(in_x);
		m_subY = NormalizedFloatToPixelY(in_y);
		m_subW = NormalizedFloatToPixelX(in_w);
		m_subH = NormalizedFloatToPixelY(in_h);
	}

	/// <summary>
	/// Reads the block at (x + m_subX, y + m_subY), or at the flipped row for spine regions. The
	/// fresh copy is treated as unmodified, so a later push without edits writes nothing.
	/// </summary>
	private void PullWorkArray()
	{
		if (spine)
		{
			m_workArray = m_texture.texture.GetPixels(x + m_subX, m_texture.texture.height-y-h+m_subY, m_subW, m_subH);
		}
		else
		{
			m_workArray = m_texture.texture.GetPixels(x + m_subX, y+m_subY, m_subW, m_subH);
		}
		m_workModified = false;
	}

	/// <summary>
	/// Returns true only when pixels were actually written. The modified flag is cleared even when
	/// nothing was written, and in_dispose releases the array so the next PrepareWorkRegion must
	/// pull again.
	/// </summary>
	public bool PushWorkArray(bool in_dispose = false)
	{
		bool pushed = false;

		if (m_workArray != null)
		{
			if (m_workModified)
			{
				if (spine)
				{
					m_texture.texture.SetPixels(x + m_subX, m_texture.texture.height-y-h+m_subY, m_subW, m_subH, m_workArray);
				}
				else
				{
					m_texture.texture.SetPixels(x + m_subX, y+m_subY, m_subW, m_subH, m_workArray);
				}
				m_texture.MarkTextureModified();
				pushed = true;
			}
		
			m_workModified = false;
			if (in_dispose)
				m_workArray = null;
		}

		return pushed;
	}

	/// <summary>
	/// Drops the cached pixels and any unpushed edits without writing; returns whether there was
	/// anything to drop.
	/// </summary>
	public bool DiscardWorkArray()
	{
		bool discarded = false;
		
		if (m_workArray != null)
		{
			m_workModified = false;
			m_workArray = null;
			discarded = true;
		}

		return discarded;
	}

	/// <summary>
	/// Returns the live array, so edits through it change the cache directly. Those edits do not
	/// set m_workModified; call MarkWorkArrayModified before pushing.
	/// </summary>
	public Color[] GetWorkArray()
	{
		return m_workArray;
	}

	public void PrepareWorkRegion(int in_x, int in_y, int in_w, int in_h, bool in_discard = false)
	{
		if (m_workArray != null)
		{
			// A rectangle that is already cached is reused as is. With in_discard and pending
			// edits, the texture is read again, which reverts those edits.
			if (in_x == m_subX && in_y == m_subY && in_w == m_subW && in_h == m_subH)
			{
				if (in_discard && m_workModified)
					PullWorkArray();

				return;
			}

			// Switching rectangles saves pending edits only when the texture access level is at
			// least WRITE_NON_READABLE; otherwise, or with in_discard, they are dropped.
			if (in_discard || m_texture.Access < CustomisableTexture.AccessType.WRITE_NON_READABLE)
				DiscardWorkArray();
			else
				PushWorkArray(true);
		}

		// Reached when nothing is cached or the old rectangle has just been released; the new
		// rectangle is always read fresh from the texture.
		SetSubRegion( in_x, in_y, in_w, in_h );
		PullWorkArray();
	}

	/// <summary>
	/// Converts each value with floor, then behaves like PrepareWorkRegion. On a 200×100 region,
	/// (0.5,0.5,0.5,0.5) becomes (100,50,100,50).
	/// </summary>
	public void PrepareWorkRegionNormalized(float in_x, float in_y, float in_w, float in_h, bool in_discard = false)
	{
		PrepareWorkRegion( NormalizedFloatToPixelX(in_x), NormalizedFloatToPixelY(in_y), NormalizedFloatToPixelX(in_w), NormalizedFloatToPixelY(in_h), in_discard );
	}

	/// <summary>
	/// Covers the whole region with in_discard false, so pending edits on another rectangle are
	/// pushed or dropped by the access-level rule in PrepareWorkRegion.
	/// </summary>
	public void PrepareDefaultWorkRegion()
	{
		PrepareWorkRegion( 0, 0, w, h );
	}



	/// <summary>
	/// Copies pixels inside the region: the source block is loaded, then the same array is pushed
	/// to the destination. If the source rectangle was already cached with unpushed edits, the
	/// edited pixels are what get copied.
	/// </summary>
	public bool BlitInternal(int in_fromX, int in_fromY, int in_toX, int in_toY, int in_w, int in_h)
	{
		PrepareWorkRegion(in_fromX, in_fromY, in_w, in_h);
		// Retargets without re-reading, so the cached array now stands for the destination
		// rectangle and stays held after the push.
		SetSubRegion(in_toX, in_toY, in_w, in_h);

		m_workModified = true;
		PushWorkArray();

		return true;
	}

	/// <summary>
	/// Writes straight to the texture at absolute texture coordinates: no region offset, no spine
	/// flip, and the cached work array is not updated. in_array holds in_w × in_h colours row by
	/// row.
	/// </summary>
	public bool BlitArray(Color[] in_array, int in_toX, int in_toY, int in_w, int in_h)
	{
		m_texture.texture.SetPixels(in_toX, in_toY, in_w, in_h, in_array);
		m_texture.MarkTextureModified();
		
		return true;
	}

	/// <summary>
	/// Replaces the whole region at the flipped row (texture.height - y - h) whatever spine is set
	/// to, bypassing the work array. The source must be readable and hold exactly the region's
	/// pixel count.
	/// </summary>
	public bool BlitTextureToFullRegion(Texture2D textureToBlit)
	{
		Color32[] textureToBlitPixels = textureToBlit.GetPixels32();

		// With rotated set, the source is expected to be w wide and h tall; after rotation it
		// becomes an h-wide, w-tall block, which matches the rotated footprint written below.
		if (rotated)
		{
			//Rotate the pixels, not the UVs, to match Spine.
			textureToBlitPixels = CreateRotated90AntiClockwise(textureToBlitPixels, textureToBlit.width, textureToBlit.height);
			m_texture.texture.SetPixels32(x, m_texture.texture.height-y-w, h, w, textureToBlitPixels);
		}
		else
		{
			m_texture.texture.SetPixels32(x, m_texture.texture.height-y-h, w, h, textureToBlitPixels);
		}
		

		m_texture.MarkTextureModified();
		
		return true;
	}

	/// <summary>
	/// Same placement as BlitTextureToFullRegion. Rotation only swaps the block's width and height,
	/// because a uniform fill needs no pixel reordering.
	/// </summary>
	public bool BlitColourToFullRegion(Color32 fillColour)
	{
		Color32[] textureToBlitPixels = new Color32[w*h];

		for (int p=0; p<textureToBlitPixels.Length; ++p)
		{
			textureToBlitPixels[p] = fillColour;
		}

		if (rotated)
			m_texture.texture.SetPixels32(x, m_texture.texture.height-y-w, h, w, textureToBlitPixels);
		else
			m_texture.texture.SetPixels32(x, m_texture.texture.height-y-h, w, h, textureToBlitPixels);

		m_texture.MarkTextureModified();

		return true;
	}

	/// <summary>
	/// Loads the source's full region, or reuses its cache, then pushes that array into this
	/// region's current sub-rectangle. The source's w×h must equal this m_subW×m_subH. Any pending
	/// edits in this region's own work array are replaced without being written.
	/// </summary>
	public bool CopyFrom(TextureRegion in_region)
	{
		in_region.PrepareDefaultWorkRegion();

		m_workArray = in_region.m_workArray;
		m_workModified = true;
		PushWorkArray();

		// Releases the borrowed array so that later edits here do not alter the source region's
		// cache.
		m_workArray = null;

		m_texture.MarkTextureModified();
		
		return true;
	}

	/// <summary>
	/// Source pixel (column j, row i) of a w×h array moves to index (h-1-i) + j*h, giving an
	/// h-wide, w-tall result. With w=2 and h=3, source index 1 (j=1, i=0) lands at 2 + 3 = 5.
	/// </summary>
	private static Color32[] CreateRotated90AntiClockwise(Color32[] tex, int w, int h)
	{
		var rot = new Color32[w * h];
		for (int i = 0; i < h; i++)
		{
			for (int j = 0; j < w; j++)
			{
				rot[(h - 1) - i + (j * h)] = tex[j + (i * w)];
			}
		}
		return rot;
	}

	public bool Clear()
	{
		return Clear(Color.clear);
	}
	
	/// <summary>
	/// Fills the prepared work array and flags it as modified; nothing reaches the texture until it
	/// is pushed.
	/// </summary>
	public bool Clear(Color in_color)
	{
		for (int i=0; i<m_workArray.Length; ++i)
		{
			m_workArray[i] = in_color;
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Copies one row over every other row of the sub-rectangle: row 0 normally, or the last row
	/// with in_negative. With m_subW=4, m_subH=3 and in_negative, elements 8–11 are copied over
	/// rows 0 and 1.
	/// </summary>
	public bool SpreadRow(bool in_negative = false)
	{
		int rowNumber = (in_negative) ? m_subH-1 : 0;
		int baseIdx = rowNumber * m_subW;
		int idx = 0;
		for (int i=0; i<m_subH; ++i)
		{
			if (i != rowNumber)
				Array.Copy(m_workArray, baseIdx, m_workArray, idx, m_subW);
			idx += m_subW;
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// The brush's top-left corner goes at (in_toX, in_toY) in sub-region coordinates. The local w
	/// and h here hide the region fields and mean the clipped brush size.
	/// </summary>
	public bool ColorBrush(Color in_color, Brush in_brush, int in_toX, int in_toY)
	{
		int tx = in_toX;
		int ty = in_toY;
		int w = in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		// Left clipping trims columns and starts each brush row further in. A 5-wide brush at
		// tx=-2 paints 3 columns, reading from brush column 2.
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			// Top clipping skips whole brush rows, one brush width each.
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		// No overlap with the sub-rectangle returns false and leaves the modified flag alone.
		if (w <= 0 || h <= 0)
		{
			return false;
		}

		int baseIdx = tx + ty * m_subW;
		float[] brushArray = in_brush.BrushArray;
		Color c;
		for (int y=0; y<h; ++y)
		{
			int idx = baseIdx;
			baseIdx += m_subW;
			int idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				float brushV = brushArray[idxM++];
				// The blend weight is Lerp(1, brushV, alpha): a transparent pixel takes the colour
				// outright, and an opaque one blends by brushV. With alpha 0.5 and brushV 0.4, the
				// weight is 0.7.
				c = Color.LerpUnclamped(m_workArray[idx], in_color, Mathf.LerpUnclamped(1, brushV, m_workArray[idx].a));
				// Coverage builds up: alpha 0.5 plus brushV 0.4 gives 0.9, capped at 1.
				c.a = Mathf.Min(m_workArray[idx].a+brushV, 1);
				m_workArray[idx] = c;
				idx++;
			}
		}
		m_workModified = true;
		return true;
	}

	/// <summary>
	/// Same clipping as ColorBrush. Lowers only alpha, by the brush value, with a floor of 0; the
	/// colour channels are kept.
	/// </summary>
	public bool EraserBrush(Brush in_brush, int in_toX, int in_toY)
	{
		int tx = in_toX;
		int ty = in_toY;
		int w = in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}

		int baseIdx = tx + ty * m_subW;
		float[] brushArray = in_brush.BrushArray;
		for (int y=0; y<h; ++y)
		{
			int idx = baseIdx;
			baseIdx += m_subW;
			int idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				float brushV = brushArray[idxM++];
				m_workArray[idx].a = Mathf.Max(m_workArray[idx].a-brushV, 0);
				idx++;
			}
		}
		m_workModified = true;
		return true;
	}

	/// <summary>
	/// Same clipping as ColorBrush. Blends only RGB by the brush value, with brushV 0.25 giving 75%
	/// old and 25% new. The colour multiply also scales alpha, so the original alpha is restored
	/// afterwards.
	/// </summary>
	public bool ColorRGBBrush(Color in_color, Brush in_brush, int in_toX, int in_toY)
	{
		int tx = in_toX;
		int ty = in_toY;
		int w = in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}
		
		int baseIdx = tx + ty * m_subW;
		float[] brushArray = in_brush.BrushArray;

		for (int y=0; y<h; ++y)
		{
			int idx = baseIdx;
			baseIdx += m_subW;
			int idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				float brushV = brushArray[idxM++];
				float alpha = m_workArray[idx].a;
				m_workArray[idx] = m_workArray[idx] * (1f-brushV) + in_color * brushV;
				m_workArray[idx].a = alpha;
				idx++;
			}
		}
		m_workModified = true;

		return true;
	}

	/// <summary>
	/// Raises alpha by brushV × alpha, capped at 1; RGB is untouched.
	/// </summary>
	public bool AlphaBrush(float alpha, Brush in_brush, int in_toX, int in_toY)
	{
		int tx = in_toX;
		int ty = in_toY;
		int w = in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}
		
		int baseIdx = tx + ty * m_subW;
		float[] brushArray = in_brush.BrushArray;
		for (int y=0; y<h; ++y)
		{
			int idx = baseIdx;
			baseIdx += m_subW;
			int idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				float brushV = brushArray[idxM++];
				m_workArray[idx].a = Mathf.Min(1, m_workArray[idx].a+brushV*alpha);
				idx++;
			}
		}

		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// in_mask's work array is read with this region's indices, so it must be prepared with the
	/// same sub-rectangle layout.
	/// </summary>
	public bool AlphaMaskedBrush(TextureRegion in_mask, float in_alpha, Brush in_brush, int in_toX, int in_toY)
	{
		int tx = in_toX;
		int ty = in_toY;
		int w = in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}
		
		int baseIdx = tx + ty * m_subW;
		float[] brushArray = in_brush.BrushArray;
		for (int y=0; y<h; ++y)
		{
			int idx = baseIdx;
			baseIdx += m_subW;
			int idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				float brushV = brushArray[idxM++];
				// The mask both scales the increase and caps the result. With mask alpha 0.5,
				// brushV 1, in_alpha 1 and current alpha 0.2, the result is min(0.5, 0.7) = 0.5.
				m_workArray[idx].a = Mathf.Min(in_mask.m_workArray[idx].a, m_workArray[idx].a+brushV*in_alpha*in_mask.m_workArray[idx].a);
				idx++;
			}
		}
		
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Paints repeating bands of in_colors: each group of gradientSize columns receives every
	/// colour once, blended by a single brush value. Rows are stretched vertically by in_extendH.
	/// </summary>
	public bool ColorGradientBandBrush(Color[] in_colors, Brush in_brush, int in_toX, int in_toY, int in_extendH = 0)
	{
		int gradientSize = in_colors.Length;
		int brushSubSize = m_subW / gradientSize; //How many brushes to fit into the sub-region width
		// FloorToInt also snaps negatives down: with a size of 4, 10 becomes 8 and -3 becomes -4.
		int tx = Mathf.FloorToInt((float)in_toX/gradientSize) * gradientSize; //Modify 'to' to fall on a multiple of gradient size
		int ty = in_toY;
		int w = (in_brush.w / gradientSize) * gradientSize; //Modify width of brush to be a multiple of gradient size
		int h = in_brush.h + in_extendH; //Brush is allowed to extend by a number of rows

		int halfH = in_brush.h >> 1;		
		int extendH = in_extendH;
		
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		// Top clipping chooses the first brush row according to how far the clip reaches: inside
		// the upper half, into the repeated middle row, or past it (where the repeats are
		// subtracted). For example, halfH 4, extendH 3 and ty -6 start at row 4, with extendH cut
		// to 1 and halfH to 0.
		if (ty < 0)
		{
			h = h + ty;
			if (-ty <= halfH)
			{
				baseIdxM += -ty * in_brush.w;
			}
			else
			{
				if (-ty <= (halfH+extendH))
				{
					baseIdxM += halfH*in_brush.w;
				}
				else
				{
					baseIdxM += (-ty - extendH) * in_brush.w;
				}
			}
			halfH += ty; //move us 'ty' closer to halfH
			if (halfH < 0) //exceeded so reduce extendH by the amount we exceeded, but not below zero
			{
				extendH = Mathf.Max(extendH + halfH, 0);
				halfH = 0;
			}
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}

		if (w <= 0 || h <= 0)
		{
			return false;
		}

		int baseIdx = tx + ty * m_subW;
		
		int idx;
		int idxM;
		int invCounter = 0;
		
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			baseIdx += m_subW; //next row

			// A whole band samples only the brush column in the middle of its group.
			idxM = baseIdxM + (gradientSize>>1); //forward to the middle element of the first strip
			// From output row halfH, the brush row pointer stays still for extendH rows, so brush
			// row halfH paints extendH + 1 consecutive rows before scanning resumes.
			if (y==halfH) //reset inverting counter
			{
				invCounter = extendH;
			}
			if (invCounter > 0) //hack to feather both strips, instead of only the lower part of the top one
			{
				invCounter -= 1;
			}
			else
			{
				baseIdxM += in_brush.w; //hack downscan strip0 direction..onto strip1
			}

			for (int x=0; x<w; )
			{
				float brushV = in_brush.BrushArray[idxM]; //read brush value
				float inverseBrushV = 1-brushV;
				for (int xx=0; xx<gradientSize; ++xx)
				{
					m_workArray[idx] = m_workArray[idx] * inverseBrushV + in_colors[xx] * brushV; //blend array element against source with brush
					// Band pixels always end fully opaque.
					m_workArray[idx].a = 1;
					idx++;
				}
				idxM += gradientSize;
				x += gradientSize;
			}
		}

		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// The red channel of in_luminance chooses a position along in_colors, and the colour found
	/// there is painted with ColorBrush's alpha-aware blend.
	/// </summary>
	public bool ColorGradientBrush(TextureRegion in_luminance, Color[] in_colors, Brush in_brush, int in_toX, int in_toY, int in_sourceYOffset = 0, bool in_1DBrush = false)
	{
		// With in_1DBrush, painting spans the full sub-width from column 0. Because inc is 0, each
		// row uses only column 0 of its brush row.
		int tx = (in_1DBrush) ? 0 : in_toX;
		int ty = in_toY;
		int w = (in_1DBrush) ? m_subW : in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			if (!in_1DBrush)
				baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}

		int baseIdx = tx + ty * m_subW;
		// The luminance read starts at the target pixel's index, shifted by in_sourceYOffset
		// luminance rows. Each row start wraps modulo the luminance array length, so a shorter
		// luminance region tiles vertically (a 12-pixel array wraps index 12 back to 0).
		int baseIdxL = baseIdx + in_sourceYOffset * in_luminance.m_subW;

		int idx;
		int idxL;
		int idxM;
		float lum;
		int iLum;
		float fLum;
		Color cA, cB;
		// Staying just under n-1 keeps iLum+1 within range when red is 1. With 3 colours and red
		// 0.75, lum ≈ 1.49999, giving iLum 1 and fLum ≈ 0.5: halfway between colours 1 and 2.
		float colorsIndex = in_colors.Length - 1.00001f; //make colors index work correctly
		float brushV;
		int inc = (in_1DBrush) ? 0 : 1;
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			idxL = baseIdxL;

			baseIdx += m_subW; //next row
			baseIdxL += in_luminance.m_subW;
			baseIdxL %= in_luminance.m_workArray.Length;//wrap

			idxM = baseIdxM;
			baseIdxM += in_brush.w;

			for (int x=0; x<w; ++x)
			{
				brushV = in_brush.BrushArray[idxM];
				idxM += inc;

				lum = in_luminance.m_workArray[idxL].r * colorsIndex; //read luminance (value 1-colorsIndex)
				iLum = (int)lum; //integer part
				fLum = lum - iLum; //float 0-1 part
				cA = Color.LerpUnclamped(in_colors[iLum], in_colors[iLum+1], fLum);
				cB = Color.LerpUnclamped(m_workArray[idx], cA, Mathf.LerpUnclamped(1, brushV, m_workArray[idx].a)); //blend array element against colour with brush
				cB.a = Mathf.Min(m_workArray[idx].a+brushV, 1);
				m_workArray[idx] = cB;
				idxL++;
				idx++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Same as ColorGradientBrush, except the result's alpha is copied from the luminance pixel
	/// instead of building up from the brush.
	/// </summary>
	public bool ColorGradientBrushMasked(TextureRegion in_luminance, Color[] in_colors, Brush in_brush, int in_toX, int in_toY, int in_sourceYOffset = 0, bool in_1DBrush = false)
	{
		int tx = (in_1DBrush) ? 0 : in_toX;
		int ty = in_toY;
		int w = (in_1DBrush) ? m_subW : in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			if (!in_1DBrush)
				baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}
		
		if (w <= 0 || h <= 0)
		{
			return false;
		}

		int baseIdx = tx + ty * m_subW;
		int baseIdxL = baseIdx + in_sourceYOffset * in_luminance.m_subW;

		int idx;
		int idxL;
		int idxM;
		float lum;
		int iLum;
		float fLum;
		Color cA, cB;
		float colorsIndex = in_colors.Length - 1.00001f; //make colors index work correctly
		float brushV;
		int inc = (in_1DBrush) ? 0 : 1;
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			idxL = baseIdxL;
			
			baseIdx += m_subW; //next row
			baseIdxL += in_luminance.m_subW;
			baseIdxL %= in_luminance.m_workArray.Length;//wrap
			
			idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				brushV = in_brush.BrushArray[idxM];
				idxM += inc;
				
				lum = in_luminance.m_workArray[idxL].r * colorsIndex; //read luminance (value 1-colorsIndex)
				iLum = (int)lum; //integer part
				fLum = lum - iLum; //float 0-1 part
				cA = Color.LerpUnclamped(in_colors[iLum], in_colors[iLum+1], fLum);
				cB = Color.LerpUnclamped(m_workArray[idx], cA, Mathf.LerpUnclamped(1, brushV, m_workArray[idx].a)); //blend array element against colour with brush
				cB.a = in_luminance.m_workArray[idxL].a;
				m_workArray[idx] = cB;
				idxL++;
				idx++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Recolours the whole work array from the gradient without a brush. in_luminance is indexed
	/// with the same i, so its work array must be at least as long; alpha comes from luminance.
	/// </summary>
	public bool ColorGradientFill(TextureRegion in_luminance, Color[] in_colors)
	{
		int iLum;
		float lum;
		float fLum;
		Color c;
		float colorsIndex = in_colors.Length - 1.00001f; //make colors index work correctly
		for (int i=0; i<m_workArray.Length; ++i)
		{
			lum = in_luminance.m_workArray[i].r * colorsIndex; //read luminance (value 1-colorsIndex)
			iLum = (int)lum; //integer part
			fLum = lum - iLum; //float 0-1 part
			c = Color.LerpUnclamped(in_colors[iLum], in_colors[iLum+1], fLum);
			c.a = in_luminance.m_workArray[i].a;
			m_workArray[i] = c;
		}

		m_workModified = true;

		return true;
	}

	/// <summary>
	/// Looks up the palette without interpolating: index = floor(red × (n-1)). With 4 colours, red
	/// 0.5 picks entry 1, and only red 1 reaches the last entry.
	/// </summary>
	public bool ColorIndexedFill(TextureRegion in_luminance, Color[] in_colors)
	{
		int arrayLength = in_colors.Length-1;
		int index;
		for (int i=0; i<m_workArray.Length; ++i)
		{
			index = (int)(in_luminance.m_workArray[i].r * arrayLength); //read luminance (value 0-1)
			m_workArray[i] = in_colors[index];
			m_workArray[i].a = in_luminance.m_workArray[i].a;
		}
		
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Uses ColorIndexedFill's palette lookup, blended into RGB by the brush with the existing
	/// alpha kept. With no overlap there is no early exit: the loops do not run, but the result is
	/// still true and the array is flagged as modified.
	/// </summary>
	public bool ColorIndexPersistantAlphaBrush(TextureRegion in_luminance, Color[] in_colors, Brush in_brush, int in_toX, int in_toY, int in_sourceYOffset = 0, bool in_1DBrush = false)
	{
		int tx = (in_1DBrush) ? 0 : in_toX;
		int ty = in_toY;
		int w = (in_1DBrush) ? m_subW : in_brush.w;
		int h = in_brush.h;
		int arrayIndexLength = in_colors.Length-1;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			if (!in_1DBrush)
				baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}

		int baseIdx = tx + ty * m_subW;
		int baseIdxL = baseIdx + in_sourceYOffset * in_luminance.m_subW;
		
		int idx;
		int idxL;
		int idxM;
		float brushV;
		int inc = (in_1DBrush) ? 0 : 1;
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			idxL = baseIdxL;
			
			baseIdx += m_subW; //next row
			baseIdxL += in_luminance.m_subW;
			baseIdxL %= in_luminance.m_workArray.Length;//wrap
			
			idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				brushV = in_brush.BrushArray[idxM];
				idxM += inc;
				
				int index = (int)(in_luminance.m_workArray[idxL].r * arrayIndexLength);
				float alpha = m_workArray[idx].a;
				m_workArray[idx] = m_workArray[idx] * (1f-brushV) + in_colors[index] * brushV;
				m_workArray[idx].a = alpha;
				idxL++;
				idx++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Brushes pixels from in_region, whose work array is read with the same wrapping, offset row
	/// indexing as the gradient brushes.
	/// </summary>
	public bool ArrayBrush(TextureRegion in_region, Brush in_brush, int in_toX, int in_toY, int in_sourceYOffset = 0, bool in_1DBrush = false)
	{
		int tx = (in_1DBrush) ? 0 : in_toX;
		int ty = in_toY;
		int w = (in_1DBrush) ? m_subW : in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			if (!in_1DBrush)
				baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}

		int baseIdx = tx + ty * m_subW;
		int baseIdxL = baseIdx + in_sourceYOffset * in_region.m_subW;
		
		int idx;
		int idxL;
		int idxM;
		float brushV;
		int inc = (in_1DBrush) ? 0 : 1;
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			idxL = baseIdxL;
			
			baseIdx += m_subW; //next row
			baseIdxL += in_region.m_subW;
			baseIdxL %= in_region.m_workArray.Length;//wrap
			
			idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				brushV = in_brush.BrushArray[idxM];
				idxM += inc;

				// A transparent destination takes the source colour outright. A transparent source
				// leaves the destination RGB as it is. Otherwise the two blend by brushV.
				float maskV = (m_workArray[idx].a==0) ? 1 : ((in_region.m_workArray[idxL].a==0) ? 0 : brushV);
				Color c = Color.LerpUnclamped(m_workArray[idx], in_region.m_workArray[idxL], maskV);
				// Alpha always blends by brushV, overriding the alpha that the colour lerp
				// produced.
				c.a = Mathf.LerpUnclamped(m_workArray[idx].a, in_region.m_workArray[idxL].a, brushV);
				m_workArray[idx] = c;
				idxL++;
				idx++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Blends a pattern that is lightened by luminance. Both source regions are indexed using this
	/// region's width and array length, so they must share its layout.
	/// </summary>
	public bool PatternBrush(TextureRegion in_luminance, TextureRegion in_pattern, Brush in_brush, int in_toX, int in_toY, int in_sourceYOffset = 0, bool in_1DBrush = false)
	{
		int tx = (in_1DBrush) ? 0 : in_toX;
		int ty = in_toY;
		int w = (in_1DBrush) ? m_subW : in_brush.w;
		int h = in_brush.h;
		int baseIdxM = 0;
		
		if (tx < 0)
		{
			w = w + tx;
			if (!in_1DBrush)
				baseIdxM += -tx;
			tx = 0;
		}
		if (tx + w >= m_subW)
		{
			w = m_subW - tx;
		}
		
		if (ty < 0)
		{
			h = h + ty;
			baseIdxM += -ty * in_brush.w;
			ty = 0;
		}
		if (ty + h >= m_subH)
		{
			h = m_subH - ty;
		}

		int baseIdx = tx + ty * m_subW;
		int baseIdxL = baseIdx + in_sourceYOffset * m_subW; //cheating here due quickness
		
		int idx;
		int idxL;
		int idxM;
		float brushV;
		int inc = (in_1DBrush) ? 0 : 1;
		for (int y=0; y<h; ++y)
		{
			idx = baseIdx;
			idxL = baseIdxL;
			
			baseIdx += m_subW; //next row
			baseIdxL += m_subW;
			baseIdxL %= m_workArray.Length;//wrap
			
			idxM = baseIdxM;
			baseIdxM += in_brush.w;
			
			for (int x=0; x<w; ++x)
			{
				brushV = in_brush.BrushArray[idxM];
				idxM += inc;

				// Luminance red cubed sets how far the pattern moves toward white: red 0.5 gives
				// 12.5%. Ceil turns red 0 into 0, blacking out those pixels, and any red above 0
				// up to 1 into 1.
				Color pattern = Color.LerpUnclamped(in_pattern.m_workArray[idxL], Color.white, Mathf.Pow(in_luminance.m_workArray[idxL].r, 3f)) * Mathf.Ceil(in_luminance.m_workArray[idxL].r);

				m_workArray[idx] = m_workArray[idx] * (1.0f-brushV) + pattern * brushV;
				// The result's alpha is copied from the luminance pixel, whatever the brush value.
				m_workArray[idx].a = in_luminance.m_workArray[idxL].a;

				idxL++;
				idx++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Works through the whole region in blocks of 2n pixels. Each pair of consecutive n-wide bands
	/// is averaged, and each average is then written twice. With n=2, [A,B,C,D] becomes
	/// [AC,AC,BD,BD]. The array length must be a multiple of 2n for the indices to stay in range.
	/// </summary>
	public bool StretchColorBandsBeforeResize(int in_gradientSize)
	{
		Color[] temp = new Color[in_gradientSize];

		PrepareDefaultWorkRegion();

		for (int i=0; i<m_workArray.Length; i+=in_gradientSize*2)
		{
			//average colours
			for (int j=0; j<in_gradientSize; ++j)
			{
				temp[j] = Color.LerpUnclamped(m_workArray[i+j], m_workArray[i+j+in_gradientSize], 0.5f);
			}
			
			//stretch out with duplicates
			for (int j=0; j<in_gradientSize; ++j)
			{
				m_workArray[i+j*2] = temp[j];
				m_workArray[i+j*2+1] = temp[j];
			}
		}

		MarkWorkArrayModified();
		// The result is written to the texture at once and the cache is released.
		PushWorkArray(true);

		return true;
	}

	/// <summary>
	/// Takes hue and saturation from in_hue, and value from lumV × hueV / 0.8, clamped. With hueV
	/// 1, lumV 0.4 gives 0.5. Luminance above 0.8 also adds white in proportion: lumV 0.9 adds 0.5
	/// white. All three arrays are indexed over m_subW × m_subH pixels.
	/// </summary>
	public bool CompositeLuminanceAndHue(TextureRegion in_luminance, TextureRegion in_hue)
	{
		int c = m_subW * m_subH;
		Color rgb;
		Color lumRGB;
		float lumH;
		float lumS;
		float lumV;
		float hueH;
		float hueS;
		float hueV;

		float MARGIN = 0.8f;
		float MARGIN_INV = 1/MARGIN;
		float HARDCORE_WHITE_INV = 1/(1-MARGIN);

		for (int i=0; i<c; ++i)
		{
			lumRGB = in_luminance.m_workArray[i];
			Color.RGBToHSV(lumRGB, out lumH, out lumS, out lumV);
			Color.RGBToHSV(in_hue.m_workArray[i], out hueH, out hueS, out hueV);
			rgb = Color.HSVToRGB(hueH, hueS, Mathf.Clamp (lumV*hueV*MARGIN_INV, 0, 1));
			if (lumV > MARGIN)
			{
				rgb += Color.white * ((lumV-MARGIN) * HARDCORE_WHITE_INV);
			}
			rgb.a = lumRGB.a;
			m_workArray[i] = rgb;
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Without the highlight margin: value is lumV × hueV and alpha is the product of the two
	/// alphas.
	/// </summary>
	public bool CompositeLuminanceAndHueSimple(TextureRegion in_luminance, TextureRegion in_hue)
	{
		int c = m_subW * m_subH;
		Color rgb;
		Color luminanceC;
		Color hueC;
		float lumH;
		float lumS;
		float lumV;
		float hueH;
		float hueS;
		float hueV;

		for (int i=0; i<c; ++i)
		{
			luminanceC = in_luminance.m_workArray[i];
			hueC = in_hue.m_workArray[i];
			Color.RGBToHSV(luminanceC, out lumH, out lumS, out lumV);
			Color.RGBToHSV(hueC, out hueH, out hueS, out hueV);
			rgb = Color.HSVToRGB(hueH, hueS, lumV * hueV);
			rgb.a = luminanceC.a * hueC.a;

			m_workArray[i] = rgb;
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// in_hue rows use this region's layout and hold consecutive colour strips of in_gradientSize
	/// entries. Each pixel picks a position within a strip from its luminance brightness, then
	/// blends between the current strip and the next one as it moves along the row.
	/// </summary>
	public bool CompositeWithColourLuminanceGradient(TextureRegion in_luminance, TextureRegion in_hue, int in_gradientSize, Func<int, int, int, int, int> in_indexConversion, float[] in_rowLuminanceFactor = null, int in_rowLuminanceFactorOffset = 0)
	{
		int hueSubSize = m_subW / in_gradientSize;
		// Over one row this walks almost hueSubSize-1 strips, so the last pixel sits just before
		// the final strip and never reads past it. With m_subW 28 and n 7, the step is 2.99999/27
		// ≈ 0.111, moving to the next strip about every 9 pixels.
		float hueStepInverse = (hueSubSize - 1.00001f) / (m_subW - 1);
		// The RGB sum (0–3) times this gives roughly 0 to n-1. For n 7, white gives ≈ 5.99999:
		// index 5, with a remainder near 1.
		float colorSizeIndex = (in_gradientSize - 1f) * 0.3333322f; //2 is last element, 0-2 index, want 6 last element if 7 gradient size, and then into three for our red green blue are separate
		
		int baseIndexS, baseIndexSS, indexS, indexSS;
		float lum;
		float rem;
		float rmod;
		Color hueL, hue, mix;
		float alpha;
		float xHueCounter;
		int xInc;

		// The row factors start at the clamped offset, advance one entry per row, then stay on the
		// last entry.
		int rowFactorIndex = 0;
		int rowFactorIndexMax = 0;
		if (in_rowLuminanceFactor != null)
		{
			rowFactorIndexMax = in_rowLuminanceFactor.Length-1;
			rowFactorIndex = Mathf.Min(in_rowLuminanceFactorOffset, rowFactorIndexMax);
		}

		int index = 0;
		for (int j=0; j<m_subH; ++j)
		{
			xHueCounter = 0;
			baseIndexS = index;
			baseIndexSS = index + in_gradientSize;

			rmod = colorSizeIndex;
			if (in_rowLuminanceFactor != null)
			{
				rmod *= in_rowLuminanceFactor[rowFactorIndex];
				if (rowFactorIndex < rowFactorIndexMax)
					rowFactorIndex ++;
			}

			for (int i=0; i<m_subW; ++i)
			{
				// The luminance pixel is found through in_indexConversion, so the luminance layout
				// may differ from this region's.
				hueL = in_luminance.m_workArray[in_indexConversion(i, j, m_subW, m_subH)];
				alpha = hueL.a;
				lum = (hueL.r + hueL.g + hueL.b) * rmod;
				indexS = (int)lum;
				rem = lum - indexS;
				hue = Color.LerpUnclamped(
					Color.LerpUnclamped(in_hue.m_workArray[baseIndexS+indexS], in_hue.m_workArray[baseIndexS+indexS+1], rem),
					Color.LerpUnclamped(in_hue.m_workArray[baseIndexSS+indexS], in_hue.m_workArray[baseIndexSS+indexS+1], rem),
					xHueCounter);

				hue.a = alpha;
				m_workArray[index] = hue;
				
				xHueCounter += hueStepInverse;
				xInc = (int)xHueCounter;
				xHueCounter -= xInc;
				rem = xInc * in_gradientSize;
				baseIndexS += (int)rem;
				baseIndexSS += (int)rem;
				index++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Like CompositeWithColourLuminanceGradient but without blending between strips. The step
	/// hueSubSize / m_subW moves one strip every m_subW / hueSubSize pixels: with m_subW 28 and n
	/// 7, that is every 7 pixels, matching the width of each strip.
	/// </summary>
	public bool CompositeWithColourLuminanceGradientPoint(TextureRegion in_luminance, TextureRegion in_hue, int in_gradientSize, Func<int, int, int, int, int> in_indexConversion, float[] in_rowLuminanceFactor = null, int in_rowLuminanceFactorOffset = 0)
	{
		int hueSubSize = m_subW / in_gradientSize;
		float hueStepInverse = (float)hueSubSize / (float)m_subW;
		float colorSizeIndex = (in_gradientSize - 1f) * 0.3333322f; //2 is last element, 0-2 index, want 4 last element if 5 gradient size, and then into three for our red green blue are separate

		int baseIndexS, baseIndexSS, indexS, indexSS;
		float lum;
		float rem;
		float rmod;
		Color hueL, hue;
		float alpha;
		float xHueCounter;
		int xInc;
		
		int rowFactorIndex = 0;
		int rowFactorIndexMax = 0;
		if (in_rowLuminanceFactor != null)
		{
			rowFactorIndexMax = in_rowLuminanceFactor.Length-1;
			rowFactorIndex = Mathf.Min(in_rowLuminanceFactorOffset, rowFactorIndexMax);
		}
		
		int index = 0;
		for (int j=0; j<m_subH; ++j)
		{
			xHueCounter = 0;
			baseIndexS = index;
			baseIndexSS = index + in_gradientSize;
			
			rmod = colorSizeIndex;
			if (in_rowLuminanceFactor != null)
			{
				rmod *= in_rowLuminanceFactor[rowFactorIndex];
				if (rowFactorIndex < rowFactorIndexMax)
					rowFactorIndex ++;
			}
			
			for (int i=0; i<m_subW; ++i)
			{
				hueL = in_luminance.m_workArray[in_indexConversion(i, j, m_subW, m_subH)];
				alpha = hueL.a;
				lum = (hueL.r + hueL.g + hueL.b) * rmod;
				indexS = (int)lum;
				rem = lum - indexS;
				hue = Color.LerpUnclamped(in_hue.m_workArray[baseIndexS+indexS], in_hue.m_workArray[baseIndexS+indexS+1], rem);
				
				hue.a = alpha;
				m_workArray[index] = hue;
				
				xHueCounter += hueStepInverse; //moved each step by actual size of colour segment
				xInc = (int)xHueCounter; //segment travel
				xHueCounter -= xInc; //remove whole units
				rem = xInc * in_gradientSize; //into array units
				baseIndexS += (int)rem;
				baseIndexSS += (int)rem;
				index++;
			}
		}
		m_workModified = true;
		
		return true;
	}

	/// <summary>
	/// Lays the foreground over the background using the foreground's alpha; the result's alpha is
	/// copied from the shape.
	/// </summary>
	public bool CompositePostGradientForegroundBackgroundShape(TextureRegion in_foreground, TextureRegion in_background, TextureRegion in_shape)
	{
		int c = m_subW * m_subH;
		Color colF, colB, colS;
		Color rgb;
		for (int i=0; i<c; ++i)
		{
			colF = in_foreground.m_workArray[i];
			colB = in_background.m_workArray[i];
			colS = in_shape.m_workArray[i];
			rgb = Color.LerpUnclamped(colB, colF, colF.a);
			rgb.a = colS.a;

			m_workArray[i] = rgb;
		}
		m_workModified = true;
		
		
		return true;
	}

	public bool CompositeForegroundBackgroundShape(TextureRegion in_foreground, TextureRegion in_background, TextureRegion in_shape)
	{
		int c = m_subW * m_subH;
		Color colF, colB, colS;
		Color rgb;
		float fH;
		float fS;
		float fV;
		float shift;
		for (int i=0; i<c; ++i)
		{
			colF = in_foreground.m_workArray[i];
			colB = in_background.m_workArray[i];
			colS = in_shape.m_workArray[i];
			rgb = Color.LerpUnclamped(colB, colF, colF.a);
			
			Color.RGBToHSV(rgb, out fH, out fS, out fV);

			// Shape red shades the blend, with 0.5 leaving it unchanged. Red 0.75 halves
			// saturation and moves value halfway to 1. Red 0.25 moves saturation halfway to 1 and
			// halves value. Red 0 gives black.
			if (in_shape.m_workArray[i].r >= 0.5f)
			{
				shift = (colS.r-0.5f)*2;
				rgb = Color.HSVToRGB(fH, Mathf.Lerp(fS, 0, shift), Mathf.Lerp(fV, 1, shift));
			}
			else
			{
				shift = colS.r*2;
				rgb = Color.HSVToRGB(fH, Mathf.Lerp(1, fS, shift), Mathf.Lerp(0, fV, shift));
			}

			rgb.a = colS.a;
			
			m_workArray[i] = rgb;
		}
		m_workModified = true;

		return true;
	}

	#region Texture Region Utilities

	/// <summary>
	/// Needed after editing the array from GetWorkArray; it does nothing when no array is cached.
	/// </summary>
	public void MarkWorkArrayModified()
	{
		if (m_workArray != null)
		{
			m_workModified = true;
		}
	}
	
	/// <summary>
	/// Floors the product, so on a 100-wide region 0.999 maps to pixel 99.
	/// </summary>
	public int NormalizedFloatToPixelX(float in_f)
	{
		return Mathf.FloorToInt(in_f * w);
	}
	public int NormalizedFloatToPixelY(float in_f)
	{
		return Mathf.FloorToInt(in_f * h);
	}

	public CustomisableTexture GetCustomisableTexture()
	{
		return m_texture;
	}

	/// <summary>
	/// Sub-rectangle of the work area, measured from the region corner (x, y).
	/// </summary>
	private int m_subX;
	private int m_subY;
	private int m_subW;
	private int m_subH;
	/// <summary>
	/// Row-major, m_subW × m_subH in size, ordered as GetPixels returns a block, with row 0 at the
	/// block's lowest texture row; null until a region is prepared.
	/// </summary>
	private Color[] m_workArray;
	/// <summary>
	/// Set by every editing method; decides whether PushWorkArray writes anything.
	/// </summary>
	private bool m_workModified;

	private CustomisableTexture m_texture;
	#endregion
	
	#region Brush Utils

	/// <summary>
	/// Radial falloff centred on (w/2, h/2): 1 up to the hard radius, 0 beyond the soft radius,
	/// linear in between. Hard 2 and soft 6 give 0.5 at distance 4. A width factor of 2 halves the
	/// horizontal reach. Equal radii give a hard edge without dividing by zero.
	/// </summary>
	public static Brush GenerateRoundBrush(int in_w, int in_h, float in_hardRadius, float in_softRadius, float in_widthFactor = 1, float in_heightFactor = 1, bool in_invert = false)
	{
		Brush brush = new Brush(in_w, in_h);

		float cx = in_w * 0.5f;
		float cy = in_h * 0.5f;
		
		int i = 0;
		Vector2 hCoord = new Vector2();
		for (int y=0; y<in_h; ++y)
		{
			for (int x=0; x<in_w; ++x)
			{
				hCoord.x = (x - cx) * in_widthFactor;
				hCoord.y = (y - cy) * in_heightFactor;
				float len = hCoord.magnitude;

				if (len <= in_hardRadius)
				{
					brush.BrushArray[i] = 1f;
				}
				else if (len > in_softRadius)
				{
					brush.BrushArray[i] = 0f;
				}
				else
				{
					brush.BrushArray[i] = 1f - (len-in_hardRadius)/(in_softRadius-in_hardRadius);
				}

				if (in_invert)
				{
					brush.BrushArray[i] = 1f - brush.BrushArray[i];
				}

				i++;
			}
		}
		
		return brush;
	}
	
	/// <summary>
	/// The origin is a fraction of the brush size; (0,0) puts the centre at the first pixel.
	/// </summary>
	public static Brush GenerateRoundBrush(int in_w, int in_h, float in_originX, float in_originY, float in_hardRadius, float in_softRadius, float in_widthFactor = 1, float in_heightFactor = 1, bool in_invert = false)
	{
		Brush brush = new Brush(in_w, in_h);
		
		float cx = in_w * in_originX;
		float cy = in_h * in_originY;
		
		int i = 0;
		Vector2 hCoord = new Vector2();
		for (int y=0; y<in_h; ++y)
		{
			for (int x=0; x<in_w; ++x)
			{
				hCoord.x = (x - cx) * in_widthFactor;
				hCoord.y = (y - cy) * in_heightFactor;
				float len = hCoord.magnitude;
				
				if (len <= in_hardRadius)
				{
					brush.BrushArray[i] = 1f;
				}
				else if (len > in_softRadius)
				{
					brush.BrushArray[i] = 0f;
				}
				else
				{
					brush.BrushArray[i] = 1f - (len-in_hardRadius)/(in_softRadius-in_hardRadius);
				}
				
				if (in_invert)
				{
					brush.BrushArray[i] = 1f - brush.BrushArray[i];
				}
				
				i++;
			}
		}
		
		return brush;
	}

	/// <summary>
	/// Two dots at mid-height, in_spacing apart around the centre column: w 20 and spacing 8 put
	/// them at x 6 and 14. Squared distances are compared, so a square root is taken only in the
	/// falloff band, using the nearer dot.
	/// </summary>
	public static Brush GenerateRoundStripeBrush(int in_w, int in_h, int in_spacing, float in_hardRadius, float in_softRadius)
	{
		Brush brush = new Brush(in_w, in_h);
		
		float cx = in_w * 0.5f;
		float cx0 = in_spacing * 0.5f;
		Vector2 origin0 = new Vector2(cx - cx0, in_h * 0.5f);
		Vector2 origin1 = new Vector2(cx + cx0, in_h * 0.5f);
		Vector2 hCoord = new Vector2();
		
		float len;
		float len2;
		float hh = in_hardRadius * in_hardRadius;
		float ss = in_softRadius * in_softRadius;
		int i = 0;
		for (int y=0; y<in_h; ++y)
		{
			for (int x=0; x<in_w; ++x)
			{
				hCoord.x = x;
				hCoord.y = y;
				len = (hCoord - origin0).sqrMagnitude;
				len2 = (hCoord - origin1).sqrMagnitude;
				
				if (len < hh || len2 <= hh)
				{
					brush.BrushArray[i] = 1f;
				}
				else if (len > ss && len2 > ss)
				{
					brush.BrushArray[i] = 0f;
				}
				else
				{
					float fLen = Mathf.Sqrt(Mathf.Min(len, len2));
					brush.BrushArray[i] = 1f - (fLen-in_hardRadius)/(in_softRadius-in_hardRadius);
				}
				
				i++;
			}
		}
		
		return brush;
	}

	/// <summary>
	/// A stripe over columns [offset, offset + width), with a triangular profile over height. For h
	/// 8, rows 0, 2, 4 and 7 get 0, 0.5, 1 and 0.25.
	/// </summary>
	public static Brush GenerateSingleStripeBrush(int in_w, int in_h, int in_offset, int in_stripeWidth)
	{
		Brush brush = new Brush(in_w, in_h);
		
		int halfHeight = in_h >> 1;
		float heightFactor = 1f / halfHeight;
		int i = 0;
		for (int y=0; y<in_h; ++y)
		{
			float alpha = 1 - Mathf.Abs(halfHeight - y) * heightFactor;
			
			for (int x=0; x<in_w; ++x)
			{
				if (x >= in_offset && x < in_offset + in_stripeWidth)
				{
					brush.BrushArray[i] = alpha;
				}
				else
				{
					brush.BrushArray[i] = 0f;
				}
				
				i++;
			}
		}
		
		return brush;
	}
	
	/// <summary>
	/// Two stripes, one on each side of the centre, with the same vertical profile. For w 20,
	/// spacing 4 and stripe width 3, they cover columns 5–7 and 13–15.
	/// </summary>
	public static Brush GenerateDoubleStripeBrush(int in_w, int in_h, int in_spacing, int in_stripeWidth)
	{
		Brush brush = new Brush(in_w, in_h);

		int halfWidth = in_w >> 1;
		int halfHeight = in_h >> 1;
		int halfSpacing = in_spacing >> 1;
		
		int aX0 = halfWidth - halfSpacing - in_stripeWidth;
		int bX0 = halfWidth + halfSpacing;

		float heightFactor = 1f / halfHeight;
		int i = 0;
		for (int y=0; y<in_h; ++y)
		{
			float alpha = 1 - Mathf.Abs(halfHeight - y) * heightFactor;

			for (int x=0; x<in_w; ++x)
			{
				if ((x >= aX0 && x < aX0+in_stripeWidth) || (x > bX0 && x <= bX0+in_stripeWidth))
				{
					brush.BrushArray[i] = alpha;
				}
				else
				{
					brush.BrushArray[i] = 0f;
				}

				i++;
			}
		}

		return brush;
	}

	/// <summary>
	/// Piecewise-linear vertical profile, repeated in every column. in_ys are ascending height
	/// fractions. Each segment fills rows [ys[i]·h, ys[i+1]·h), stepping from vals[i] toward
	/// vals[i+1]. For h 10, ys {0,0.5,1} and vals {0,1,0}, rows 0–4 get 0…0.8 and rows 5–9 get
	/// 1…0.2. Rows outside every segment stay 0.
	/// </summary>
	public static Brush GenerateYGradientBrush(int in_w, int in_h, float[] in_ys, float[] in_vals)
	{
		Brush brush = new Brush(in_w, in_h);

		int yDiffB;
		int y;
		int yb = (int)(in_ys[0] * in_h);
		float step;
		float datDiff;
		float grDiff;
		float endVal = in_vals[0];
		for (int i=0; i<in_ys.Length-1; ++i)
		{
			y = yb;
			yb = (int)(in_ys[i+1] * in_h);
			yDiffB = yb - y;

			grDiff = endVal;
			endVal = in_vals[i+1];

			// Zero-height segments are skipped, but endVal still advances so the next segment starts
			// from this value.
			if (yDiffB <= 0)
				continue;

			datDiff = endVal - grDiff;
			step = datDiff/yDiffB;
			float grVal = grDiff;
			int baseIndex = y*in_w;

			for (int j=0; j<yDiffB; ++j)
			{
				for (int x=0; x<in_w; ++x)
				{
					brush.BrushArray[baseIndex++] = grVal;
				}
				grVal += step;
			}
		}

		return brush;
	}

	/// <summary>
	/// Rises over the first in_bottomFeather fraction of rows (the low indices) and falls over the
	/// last in_topFeather fraction. For h 10, 0.2 and 0.3, rows 0–1 get 0 and 0.5, rows 2–6 get 1,
	/// and rows 7–9 get 1, 0.667 and 0.333.
	/// </summary>
	public static Brush GenerateYFeatherBrush(int in_w, int in_h, float in_topFeather, float in_bottomFeather)
	{
		float[] ys = new float[]{0, in_bottomFeather, 1-in_topFeather, 1};
		float[] vals = new float[]{0, 1, 1, 0};

		return GenerateYGradientBrush(in_w, in_h, ys, vals);
	}


	/// <summary>
	/// A row-major grid of w × h weights; the brush methods read row y starting at index y × w.
	/// </summary>
	public class Brush
	{
		public Brush(int in_w, int in_h)
		{
			w = in_w;
			h = in_h;
			BrushArray = new float[w * h];
		}

		public float[] BrushArray
		{
			get;
			private set;
		}
		
		public int w
		{
			get;
			private set;
		}
		
		public int h
		{
			get;
			private set;
		}

		/// <summary>
		/// Stores each weight as alpha in an Alpha8 texture and passes the PNG bytes to
		/// RuntimeFileUtils with an absolute path.
		/// </summary>
		public void SaveBrushToImage(string in_imagePath)
		{
			Texture2D texture = new Texture2D(w, h, TextureFormat.Alpha8, false, false);
			int c = texture.width * texture.height;
			Color[] pixels = new Color[c];
			for (int i=0; i<c; ++i)
			{
				pixels[i] = Color.LerpUnclamped(Color.clear, Color.white, BrushArray[i]);
			}
			texture.SetPixels(pixels);
			RuntimeFileUtils.SaveToFile(texture.EncodeToPNG(), in_imagePath, RuntimeFileUtils.Location.ABSOLUTE);
		}
	}
	#endregion
}
