/*
 * Loads named colour gradients, each stored as one or more full-width rows of a shared read/write
 * customisable texture, along with named palettes of strings, and saves edits back to that
 * texture. The bank is created and loaded lazily as a single instance, which builds the texture
 * and reads a JSON asset of gradients and palettes. Each gradient gets a texture region and is
 * indexed by name. Saving pushes a gradient's work array into its region, applies the texture's
 * modifications, then writes the persistent texture file.
 */
using System.Collections.Generic;
using LordeRix;

public class ColourGradient
{
	public string Name;
	public int Row;
	public int Size = 1;
	private TextureRegion _region;
	public TextureRegion Region { get { return _region; } }
	public UnityEngine.Color[] Colors { get { return _region == null ? null : _region.GetWorkArray(); } }

	public void CreateTextureRegion(CustomisableTexture in_tex)
	{
		// Row counts down from the last row of the texture: for a texture with h = 64, Row 0 gives
		// y = 63 and Row 3 gives y = 60. The region spans the full width and Size rows.
		_region = in_tex.CreateRegion(0, in_tex.h - 1 - Row, in_tex.w, Size, Name, false);
		_region.PrepareDefaultWorkRegion();
	}

	public void Save()
	{
		_region.MarkWorkArrayModified();
		_region.PushWorkArray( false );
	}
}

public class ColourGradientBank
{
    const string k_gradientSourceFilePath = @"CustomisableTexture/gradients_tex.bytes";
    const string k_gradientDataFilePath = @"CustomisableTexture/gradients";
    const string k_gradientPersistenceFilePath = @"gradients_tex.png";

    class GradientJson
    {
        public Dictionary<string, string[]> Palettes;
        public ColourGradient[] Gradients;
    }

    public Dictionary<string, string[]> m_palettes;
    Dictionary<string, ColourGradient> m_gradientInfo;
    CustomisableTexture m_texture;
    static ColourGradientBank s_instance;

    public static ColourGradientBank GetInstance()
    {
        if( s_instance == null )
        {
            s_instance = new ColourGradientBank();
            // Load runs only on the first call, so later calls reuse the same texture and gradient
            // table.
            s_instance.Load();
        }

        return s_instance;
    }

    public ColourGradientBank() {}

    public bool Load()
    {
        CustomisableTextureService customTexService = GlobalDirector.Service<CustomisableTextureService>();

        m_texture = customTexService.CreateOrLoadCustomisableTexture("ColourGradientBank", "GradientTex", k_gradientSourceFilePath, k_gradientPersistenceFilePath, CustomisableTexture.AccessType.READ_WRITE);

        //Grab our data file
        GradientJson gradients = JsonUtils.ParseJsonFileFromAsset< GradientJson >( k_gradientDataFilePath );

        m_gradientInfo = new Dictionary< string, ColourGradient >();

        for( int i = 0; i < gradients.Gradients.Length; ++i )
        {
            gradients.Gradients[i].CreateTextureRegion( m_texture );
            // Dictionary.Add throws if two gradients in the data file share a Name.
            m_gradientInfo.Add( gradients.Gradients[ i ].Name, gradients.Gradients[ i ] );
        }

        m_palettes = gradients.Palettes;

        return true;
    }

    public string[] GetPalette( string name )
    {
        // An unknown palette name returns a new empty array rather than null.
        return m_palettes.GetValueOrDefault( name, new string[]{} );
    }

    public ColourGradient GetGradient( string in_name )
    {
        if( m_gradientInfo.ContainsKey( in_name ) )
        {
            return m_gradientInfo[ in_name ];
        }

        return null;
    }

    public bool SaveGradient( ColourGradient in_gradient )
    {
        in_gradient.Save();

		// Applying comes after the gradient's work array is pushed, so the saved file includes the
		// edit.
		m_texture.ApplyModifications();

		m_texture.SavePersistentTexture();

        return true;
    }

    public void SaveAllGradients()
    {
        foreach( KeyValuePair< string, ColourGradient > gradientRow in m_gradientInfo )
            gradientRow.Value.Save();

		m_texture.ApplyModifications();

		m_texture.SavePersistentTexture();
    }
}
