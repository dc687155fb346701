/// <summary>
/// Global placeholder for string constants for resources paths and extensions
/// </summary>
public static class CommonStrings
{
    #region Settings
    public const string k_JsonEncryptionKey = "JSON_ENCRYPTION_KEY";
    #endregion
    
    #region Information
    public const string k_appVersion = "1.0";
    #endregion

    #region Asset paths
    /// <summary>
    /// Every folder constant in this class ends with a slash, so paths join by plain concatenation:
    /// k_assetsFolder + k_resourcesFolder gives "Assets/Resources/", and a file name can be
    /// appended with no separator.
    /// </summary>
    public const string k_assetsFolder = "Assets/";
    public const string k_resourcesFolder = "Resources/";
    public const string k_assetsBundleFolder = "AssetBundles/";
    public const string k_resourcesAssetsBundleFolder = "AllResources/";
    public const string k_prefabsFolder = "Prefabs/";
    public const string k_audioBanksDirPath = "Audio/Banks/";
    // Metadata
    public const string k_JSONMetadataPath = "Metadata/";
    // Text content
    public const string k_localisedTextPath = "Text/";
    // Fonts
    public const string k_localisedFontsPath = "Fonts/";
    #endregion

    #region UI resources
    // UI prefabs
    public const string k_uiPrefabDirPath = "Prefabs/UI/";
    // UI Atlas prefabs
    public const string k_uiAtlasDirPath = "UIAtlas/";
    #endregion
    #region FileExtensions
    /// <summary>
    /// Unlike the extensions below, this has no leading dot, so it joins a name directly: "Music" +
    /// k_audioBankSuffix gives "MusicAudioBank".
    /// </summary>
    public const string k_audioBankSuffix = "AudioBank";
    /// <summary>
    /// Each extension includes its leading dot, so a bare base name plus the constant forms a full
    /// file name, e.g. "Level1" + k_sceneFileExtension gives "Level1.unity".
    /// </summary>
    public const string k_sceneFileExtension = ".unity";
    public const string k_metaFileExtension = ".meta";
    public const string k_jsonFileExtension = ".json";
    public const string k_zipFileExtension = ".zip";
    /// <summary>
    /// Holds the same ".wav" value as k_wavFileExtension, so either constant gives the same
    /// comparison or path.
    /// </summary>
    public const string k_audioFileExtension = ".wav";
    public const string k_assetBundleFileExtension = ".unity3d";
    public const string k_prefabFileExtension = ".prefab";
    public const string k_genericAssetFileExtension = ".asset";
    public const string k_materialFileExtension = ".mat";
    public const string k_trueTypeFontFileExtension = ".ttf";
    public const string k_pngFileExtension = ".png";
    public const string k_mp4FileExtension = ".mp4";
    public const string k_h264FileExtension = ".h264";
    public const string k_wavFileExtension = ".wav";
    public const string k_texturePackerSheetFileExtension = ".tpsheet";
    public const string k_webpageExtension = ".htm";
    #endregion
}
