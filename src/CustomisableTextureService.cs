using System.Collections.Generic;
using LordeRix;
using UnityEngine;

/// <summary>
/// Loads CustomisableTextures and shares them by label; one with an empty label (a brand default
/// character's, which has no save file) is its owner's alone. Owners (labels such as "CharacterNails3")
/// hold counted references; a texture is unloaded when its last owner lets go. Pending pixel edits
/// are uploaded once a frame.
/// </summary>
public class CustomisableTextureService : Service
{
    /// <summary>
    /// One page of a Spine atlas: its texture file, its size and its regions.
    /// </summary>
    private class AtlasPage
    {
        public string File;
        public int Width;
        public int Height;
        public List<AtlasRegion> Regions = new List<AtlasRegion>();
    }

    private class AtlasRegion
    {
        public string Name;
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public bool Rotated;
    }

    private Dictionary<string, CustomisableTexture> m_textures = new Dictionary<string, CustomisableTexture>();
    private Dictionary<CustomisableTexture, Dictionary<string, int>> m_references = new Dictionary<CustomisableTexture, Dictionary<string, int>>();

    public override void ServiceLateUpdate()
    {
        foreach (CustomisableTexture texture in m_references.Keys)
        {
            texture.ApplyModifications();
        }
    }

    public override void OnUnregister()
    {
        foreach (CustomisableTexture texture in m_references.Keys)
        {
            texture.Unload();
        }
        m_textures.Clear();
        m_references.Clear();
    }

    /// <summary>
    /// Returns the texture loaded under in_label, or loads it (see CustomisableTexture), and adds
    /// a reference for in_owner.
    /// </summary>
    public CustomisableTexture CreateOrLoadCustomisableTexture(string in_owner, string in_label, string in_sourcePath, string in_persistencePath = null, CustomisableTexture.AccessType in_access = CustomisableTexture.AccessType.READ_WRITE)
    {
        CustomisableTexture texture = TryGetTexture(in_label);
        if (texture == null)
        {
            texture = Add(new CustomisableTexture(in_label, in_sourcePath, in_persistencePath, in_access));
        }
        AddTextureReference(texture, in_owner);
        return texture;
    }

    /// <summary>
    /// Returns the texture loaded under in_label, or makes one of in_w by in_h (the saved copy if
    /// there is one, else filled with in_clearColour), and adds a reference for in_owner.
    /// </summary>
    public CustomisableTexture CreateOrLoadCustomisableTexture(string in_owner, int in_w, int in_h, string in_label, string in_persistencePath, Color32 in_clearColour)
    {
        CustomisableTexture texture = TryGetTexture(in_label);
        if (texture == null)
        {
            texture = Add(new CustomisableTexture(in_label, in_w, in_h, in_persistencePath, in_clearColour));
        }
        AddTextureReference(texture, in_owner);
        return texture;
    }

    /// <summary>
    /// One texture per page of the Spine atlas at in_atlasPath (a text file in Resources), each
    /// with a region per atlas region (y from the top) and each referenced for in_owner. Pages are
    /// labelled in_name + "/" + page path, so owners giving the same name share them. A page
    /// texture loads from the atlas's folder (or in_textureFolder) and is resampled to the page
    /// size the atlas gives; with in_applyScale, the page and its regions are then scaled by
    /// in_scale. With no atlas data, one page named like the atlas and with no regions is
    /// returned, as a Spine skeleton always has at least one page. in_persistencePath, when
    /// given, saves page i as in_persistencePath + i.
    /// </summary>
    public List<CustomisableTexture> CreateOrLoadSpineAtlasBasedCustomisableTextures(string in_owner, string in_atlasPath, bool in_applyScale, float in_scale, string in_name, string in_persistencePath = null, CustomisableTexture.AccessType in_access = CustomisableTexture.AccessType.READ_WRITE, string in_textureFolder = null)
    {
        List<AtlasPage> pages = ReadSpineAtlas(in_atlasPath);
        string folder = in_textureFolder;
        if (folder == null)
        {
            int slash = in_atlasPath.LastIndexOf('/');
            folder = slash >= 0 ? in_atlasPath.Substring(0, slash) : string.Empty;
        }
        List<CustomisableTexture> textures = new List<CustomisableTexture>();
        for (int i = 0; i < pages.Count; i++)
        {
            string pagePath = folder.Length > 0 ? folder + "/" + pages[i].File : pages[i].File;
            string label = string.IsNullOrEmpty(in_name) ? pagePath : in_name + "/" + pagePath;
            CustomisableTexture texture = TryGetTexture(label);
            if (texture == null)
            {
                string persistencePath = in_persistencePath != null ? in_persistencePath + i : null;
                texture = Add(new CustomisableTexture(label, pagePath, persistencePath, in_access));
                CreateAtlasRegions(texture, pages[i], in_applyScale ? in_scale : 1f);
            }
            AddTextureReference(texture, in_owner);
            textures.Add(texture);
        }
        return textures;
    }

    public void AddTextureReference(CustomisableTexture in_texture, string in_owner)
    {
        Dictionary<string, int> owners;
        if (in_texture == null || !m_references.TryGetValue(in_texture, out owners))
        {
            return;
        }
        int count;
        owners.TryGetValue(in_owner, out count);
        owners[in_owner] = count + 1;
    }

    /// <summary>
    /// Drops one of in_owner's references; the texture is unloaded when no owner is left. An owner
    /// holding none changes nothing.
    /// </summary>
    public void RemoveTextureReference(CustomisableTexture in_texture, string in_owner)
    {
        Dictionary<string, int> owners;
        int count;
        if (in_texture == null || !m_references.TryGetValue(in_texture, out owners) || !owners.TryGetValue(in_owner, out count))
        {
            return;
        }
        if (count > 1)
        {
            owners[in_owner] = count - 1;
        }
        else
        {
            DropOwner(in_texture, owners, in_owner);
        }
    }

    /// <summary>
    /// Drops every reference in_owner holds, whatever their count.
    /// </summary>
    public void RemoveAllTextureReferencesForOwner(string in_owner)
    {
        List<CustomisableTexture> held = new List<CustomisableTexture>();
        foreach (KeyValuePair<CustomisableTexture, Dictionary<string, int>> references in m_references)
        {
            if (references.Value.ContainsKey(in_owner))
            {
                held.Add(references.Key);
            }
        }
        for (int i = 0; i < held.Count; i++)
        {
            DropOwner(held[i], m_references[held[i]], in_owner);
        }
    }

    /// <summary>
    /// The texture loaded under in_label, or null. No reference is added.
    /// </summary>
    public CustomisableTexture TryGetTexture(string in_label)
    {
        CustomisableTexture texture = null;
        if (!string.IsNullOrEmpty(in_label))
        {
            m_textures.TryGetValue(in_label, out texture);
        }
        return texture;
    }

    private CustomisableTexture Add(CustomisableTexture in_texture)
    {
        if (!string.IsNullOrEmpty(in_texture.Label))
        {
            m_textures.Add(in_texture.Label, in_texture);
        }
        m_references.Add(in_texture, new Dictionary<string, int>());
        return in_texture;
    }

    private void DropOwner(CustomisableTexture in_texture, Dictionary<string, int> in_owners, string in_owner)
    {
        in_owners.Remove(in_owner);
        if (in_owners.Count == 0)
        {
            Unload(in_texture);
        }
    }

    private void Unload(CustomisableTexture in_texture)
    {
        m_textures.Remove(in_texture.Label);
        m_references.Remove(in_texture);
        in_texture.Unload();
    }

    private static void CreateAtlasRegions(CustomisableTexture in_texture, AtlasPage in_page, float in_scale)
    {
        int pageW = in_page.Width > 0 ? in_page.Width : in_texture.w;
        int pageH = in_page.Height > 0 ? in_page.Height : in_texture.h;
        int scaledW = Mathf.Max(1, Mathf.RoundToInt(pageW * in_scale));
        int scaledH = Mathf.Max(1, Mathf.RoundToInt(pageH * in_scale));
        if (in_texture.w != scaledW || in_texture.h != scaledH)
        {
            in_texture.ResampleTextureWithSize(scaledW, scaledH);
        }
        for (int i = 0; i < in_page.Regions.Count; i++)
        {
            AtlasRegion region = in_page.Regions[i];
            in_texture.CreateRegion(Mathf.RoundToInt(region.X * in_scale), Mathf.RoundToInt(region.Y * in_scale),
                Mathf.RoundToInt(region.Width * in_scale), Mathf.RoundToInt(region.Height * in_scale), region.Name, region.Rotated);
        }
    }

    /// <summary>
    /// Reads the Spine atlas text: pages are separated by blank lines, a page starts with its file
    /// name and "key: value" lines (size), then each region is a name followed by indented
    /// "key: value" lines (rotate, xy, size).
    /// </summary>
    private static List<AtlasPage> ReadSpineAtlas(string in_atlasPath)
    {
        List<AtlasPage> pages = new List<AtlasPage>();
        TextAsset atlas = Resources.Load<TextAsset>(in_atlasPath);
        string text = atlas != null ? atlas.text : null;
        AtlasPage page = null;
        AtlasRegion region = null;
        foreach (string rawLine in (text ?? string.Empty).Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0)
            {
                page = null;
                region = null;
                continue;
            }
            int colon = line.IndexOf(':');
            if (page == null)
            {
                page = new AtlasPage { File = line };
                pages.Add(page);
            }
            else if (colon < 0)
            {
                region = new AtlasRegion { Name = line };
                page.Regions.Add(region);
            }
            else
            {
                string key = line.Substring(0, colon).Trim();
                string[] values = line.Substring(colon + 1).Split(',');
                if (region == null && key == "size")
                {
                    page.Width = int.Parse(values[0].Trim());
                    page.Height = int.Parse(values[1].Trim());
                }
                else if (region != null && key == "rotate")
                {
                    region.Rotated = values[0].Trim() != "false" && values[0].Trim() != "0";
                }
                else if (region != null && key == "xy")
                {
                    region.X = int.Parse(values[0].Trim());
                    region.Y = int.Parse(values[1].Trim());
                }
                else if (region != null && key == "size")
                {
                    region.Width = int.Parse(values[0].Trim());
                    region.Height = int.Parse(values[1].Trim());
                }
            }
        }
        if (pages.Count == 0)
        {
            int slash = in_atlasPath.LastIndexOf('/');
            string file = in_atlasPath.Substring(slash + 1);
            int dot = file.LastIndexOf('.');
            pages.Add(new AtlasPage { File = (dot > 0 ? file.Substring(0, dot) : file) + ".png" });
        }
        return pages;
    }
}
