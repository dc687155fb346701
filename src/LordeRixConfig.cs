/// <summary>
/// LordeRixConfig.cs
/// 
/// This module manages constants that are fixed for a project. These include key values and file name suffixes and extensions.
/// </summary>
public static class LordeRixConfig
{
	/// <summary>
	/// Key used for encryption of Json files.
	/// </summary>
	public const string k_JsonEncryptionKey = "JSON_ENCRYPTION_KEY";

	/// <summary>
	/// Suffix for Audio Bank Name.
	/// </summary>
	public const string k_audioBankSuffix = "AudioBank";
	
	/// <summary>
	/// File extension for a scene.
	/// </summary>
	public const string k_sceneFileExtension = ".unity";

	/// <summary>
	/// File extension for meta data.
	/// </summary>
	public const string k_metaFileExtension = ".meta";
	
	/// <summary>
	/// File extension for a Json data.
	/// </summary>
	public const string k_jsonFileExtension = ".json";

	/// <summary>
	/// File extension for archived file.
	/// </summary>
	public const string k_zipFileExtension = ".zip";

	/// <summary>
	/// File extension for audio file.
	/// </summary>
	public const string k_audioFileExtension = ".wav";

	/// <summary>
	/// File extension for Asset Bundle file.
	/// </summary>
	public const string k_assetBundleFileExtension = ".unity3d";

	/// <summary>
	/// Gets the prefab file extension.
	/// </summary>
	public const string k_prefabFileExtension = ".prefab";

	/// <summary>
	/// File extension for a scriptable generic asset container.
	/// </summary>
	public const string k_genericAssetFileExtension = ".asset";

	/// <summary>
	/// Gets the material file extension.
	/// </summary>
	public const string k_materialFileExtension = ".mat";
	
	/// <summary>
	/// Gets the true type font file extension.
	/// </summary>
	public const string k_trueTypeFontFileExtension = ".ttf";

	/// <summary>
	/// Gets the Png Texture file extension.
	/// </summary>
	public const string k_pngFileExtension = ".png";
	
	/// <summary>
	/// Gets the Texture Packer Sheet file extension.
	/// </summary>
	public const string k_texturePackerSheetFileExtension = ".tpsheet";

	/// <summary>
	/// Web Page HTM.
	/// </summary>
	public const string k_webpageHTMExtension	= ".htm";
	
	/// <summary>
	/// Web Page HTML.
	/// </summary>
	public const string k_webpageHTMLExtension	= ".html";

	/// <summary>
	/// Prefix for Attachment Point
	/// </summary>
	public const string k_attachmentPointPrefix = "AP_";
}
