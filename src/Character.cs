/*
 * Holds one character's appearance data (hair, body, make-up, hand, nails and attachments) and
 * moves it between live avatars, JSON files and archive slots. The Create*From* methods capture
 * appearance from an attached CharacterAvatar or CharacterHandAvatar. Save runs them for each flag
 * it is given, then writes the whole character to persistent storage. The static loaders read a
 * persisted copy first and fall back to a bundled template. The naming helpers derive every file
 * name from Type, so customer and archived characters land in different files. Brand-default
 * characters are read-only, and save, archive and delete all refuse them.
 */
using System;
using UnityEngine;
using System.IO;
using Spine;
using Spine.Unity;
using LordeRix;


public class Character
{
	/// <summary>
	/// The type decides two things: whether the character is read-only, and which persistence names
	/// it gets. CUSTOMER names come from the character enum, ARCHIVED names come from Name, and
	/// BRAND_DEFAULT gets none.
	/// </summary>
	public enum CharacterType
	{
		BRAND_DEFAULT,
		CUSTOMER,
		ARCHIVED
	};
	
	/// <summary>
	/// Prefix for the bundled template asset paths; the persistent file names built below do not
	/// use it.
	/// </summary>
	public const string k_defaultPathPrefix = "Characters/";
	public const string k_persistencePathPrefix = "";
	public const int k_maxNumArchivedCharacters = 9;

	// Save flags
	public const int k_saveHairFlag = 0x0001;
	public const int k_saveBodyFlag = 0x0002;
	public const int k_saveMakeUpFlag = 0x0004;
	public const int k_saveAttachmentsFlag = 0x0008;
	public const int k_saveNailsFlag = 0x0010;
	/// <summary>
	/// -1 has every bit set, so each (flags &amp; k_saveX) &gt; 0 test in Save passes.
	/// </summary>
	public const int k_saveAll = -1;
	
	/// <summary>
	/// Serializable mirror of Character. The two enums are stored as their member names so the JSON
	/// holds text, and the Character(Data) constructor parses them back.
	/// </summary>
	public class Data
	{
		public string Char;
		public string Name;
		public string Type;
		public int CustomerNumber;
		
		public HairHead.Data HairData;
		public CharacterBody.Data BodyData;
		public CharacterMakeUp.Data MakeUpData;
		public CharacterHand.Data HandData;
		public CharacterNails.Data NailsData;
		public CharacterAttachments.Data AttachmentsData;
		
		public Data() {}
		/// <summary>
		/// Char and Type go through ToString so they round-trip through Enum.Parse in the
		/// Character(Data) constructor.
		/// </summary>
		public Data( Character in_character )
		{
			Char = in_character.Char.ToString();
			Name = in_character.Name;
			Type = in_character.Type.ToString();
			CustomerNumber = in_character.CustomerNumber;
			HairData = in_character.HairData;
			BodyData = in_character.BodyData;
			MakeUpData = in_character.MakeUpData;
			HandData = in_character.HandData;
			NailsData = in_character.NailsData;
			AttachmentsData = in_character.AttachmentsData;
		}
	};

	// Properties
	public Characters Char { get; private set; }
	public string Name { get; private set; }
	public CharacterType Type { get; private set; }
	public int CustomerNumber { get; private set; }
	public HairHead.Data HairData { get; private set; }
	public CharacterBody.Data BodyData { get; private set; }
	public CharacterMakeUp.Data MakeUpData { get; private set; }
	public CharacterHand.Data HandData { get; private set; }
	public CharacterNails.Data NailsData { get; private set; }
	public CharacterAttachments.Data AttachmentsData { get; private set; }
	
	/// <summary>
	/// Set from outside through SetAvatar. The Create*FromAvatar methods read the live avatar
	/// through this field and do nothing while it is null.
	/// </summary>
	private CharacterAvatar m_avatar;
	private CharacterHandAvatar m_handAvatar;

	public Character() {}
	/// <summary>
	/// Enum.Parse throws if the stored Char or Type text is not a member name of its enum, so a
	/// file with an unknown name fails here rather than yielding a default.
	/// </summary>
	public Character( Character.Data in_data )
	{
		Char = (Characters) Enum.Parse( typeof( Characters ), in_data.Char );
		Name = in_data.Name;
		Type = (CharacterType) Enum.Parse( typeof( CharacterType ), in_data.Type );
		CustomerNumber = in_data.CustomerNumber;
		HairData = in_data.HairData;
		BodyData = in_data.BodyData;
		MakeUpData = in_data.MakeUpData;
		HandData = in_data.HandData;
		NailsData = in_data.NailsData;
		AttachmentsData = in_data.AttachmentsData;
	}

	public virtual bool IsReadOnly()
	{
		return ( Type == CharacterType.BRAND_DEFAULT );
	}

	public void SetAvatar( CharacterAvatar in_avatar )
	{
		m_avatar = in_avatar;
	}

	public void SetHandAvatar( CharacterHandAvatar in_avatar )
	{
		m_handAvatar = in_avatar;
	}

	public CharacterAvatar GetAvatar()
	{
		return m_avatar;
	}

	public CharacterHandAvatar GetHandAvatar()
	{
		return m_handAvatar;
	}

	public void SetType( CharacterType in_type )
	{
		Type = in_type;
	}

	public void SetCustomerNumber( int in_number )
	{
		CustomerNumber = in_number;
	}

	/// <summary>
	/// Each Create*From* method replaces one data field with a fresh snapshot from the avatar. When
	/// the avatar is missing it returns false and the old data stays.
	/// </summary>
	private bool CreateHairDataFromAvatar()
	{
		// Make sure avatar is valid
		if ( m_avatar == null )
			return false;

		HairData = m_avatar.Hair.CreateData();
		
		return true;
	}

	private bool CreateBodyDataFromAvatar()
	{
		// Make sure avatar is valid
		if ( m_avatar == null )
			return false;

		BodyData = m_avatar.Body.CreateData();
		
		return true;
	}

	private bool CreateAttachmentDataFromAvatar()
	{
		// Make sure avatar is valid
		if ( m_avatar == null )
			return false;
		
		AttachmentsData = m_avatar.Attachments.CreateData();

		return true;
	}

	/// <summary>
	/// MakeUp can itself be null on an avatar, so it is checked as well as the avatar.
	/// </summary>
	public bool CreateMakeUpDataFromAvatar()
	{
		// Make sure avatar is valid
		if ( m_avatar == null || m_avatar.MakeUp == null )
			return false;

		MakeUpData = m_avatar.MakeUp.CreateData();

		return true;
	}

	public bool CreateHandDataFromHandAvatar()
	{
		// Make sure avatar is valid
		if ( m_handAvatar == null  )
			return false;
		
		HandData = m_handAvatar.Hand.CreateData();
		
		return true;
	}

	public bool CreateNailsDataFromHandAvatar()
	{
		// Make sure avatar is valid
		if ( m_handAvatar == null )
			return false;
		
		NailsData = m_handAvatar.Nails.CreateData();
		
		return true;
	}

	/// <summary>
	/// For each bit set in in_flags, this rebuilds that part's data from the live avatars and
	/// writes its texture. It then writes the whole character whatever the flags were. Example:
	/// 0x0011 (hair plus nails) refreshes hair, hand and nails data and the hair and nails
	/// textures. Body, make-up and attachments keep their earlier data but are still written out.
	/// Returns true even when SaveCharacter skips a read-only character.
	/// </summary>
	public bool Save( int in_flags )
	{
		// Save hair data
		if ( ( in_flags & k_saveHairFlag ) > 0 )
		{
			CreateHairDataFromAvatar();

			// Save texture
			if ( m_avatar != null && m_avatar.Hair != null )
				m_avatar.Hair.SaveTexture();
		}

		// Save body data
		if ( ( in_flags & k_saveBodyFlag ) > 0 )
		{
			CreateBodyDataFromAvatar();
		}

		// Save make-up data
		if ( ( in_flags & k_saveMakeUpFlag ) > 0 )
		{
			CreateMakeUpDataFromAvatar();

			// Save texture
			if ( m_avatar != null && m_avatar.MakeUp != null )
				m_avatar.MakeUp.SaveTexture();
		}

		// Save attachments data
		if ( ( in_flags & k_saveAttachmentsFlag ) > 0 )
		{
			CreateAttachmentDataFromAvatar();
		}

		// Save nails data
		if ( ( in_flags & k_saveNailsFlag ) > 0 )
		{
			// Create hand data
			CreateHandDataFromHandAvatar();

			// Create nails data
			CreateNailsDataFromHandAvatar();

			// Save texture
			if ( m_handAvatar != null && m_handAvatar.Nails != null )
				m_handAvatar.Nails.SaveTexture();
		}

		// Save character to disk
		SaveCharacter( this );
		
		return true;
	}

	/// <summary>
	/// Keeps only the hair: it captures the hair from the avatar, writes its texture, then nulls
	/// every other part, so an archive made afterwards stores hair alone. The live instance is
	/// changed too, so a later Save without the matching flags writes these nulls.
	/// </summary>
	public void PrepareForArchive()
	{
		// Hair
		CreateHairDataFromAvatar();
		if ( m_avatar != null && m_avatar.Hair != null )
			m_avatar.Hair.SaveTexture();
		
		// Clear other data
		BodyData = null;
		MakeUpData = null;
		AttachmentsData = null;

		// Hands
		NailsData = null;
		HandData = null;
	}

	/// <summary>
	/// Copies the chosen parts from a freshly loaded brand-default template. The literals 1, 2, 4
	/// and 8 are the hair, body, make-up and attachment save flags. Hand and nails have no branch,
	/// so k_saveAll resets only those four parts. Nothing is written to disk here; Save does that.
	/// Returns false only for 0.
	/// </summary>
	public bool Reset( int in_flags )
	{
		// Do nothing if no flag given
		if ( in_flags == 0 )
			return false;
		
		// Get the default version of this character
		Character defaultCharacter = LoadBrandDefaultCharacter( Char );
		
		// Reset hair data
		if ( ( in_flags & 1 ) > 0 )
			HairData = defaultCharacter.HairData;

		// Reset body data
		if ( ( in_flags & 2 ) > 0 )
			BodyData = defaultCharacter.BodyData;

		// Reset make-up data
		if ( ( in_flags & 4 ) > 0 )
			MakeUpData = defaultCharacter.MakeUpData;
		
		// Reset attachment data
		if ( ( in_flags & 8 ) > 0 )
			AttachmentsData = defaultCharacter.AttachmentsData;
		
		return true;
	}
	
	//
	// Static functions
	//
	
	public static Character LoadBrandDefaultCharacter( Characters in_character )
	{
		// No persistent name is passed, so only the bundled template is read.
		return LoadCharacter( GetCharacterSourceFileName( in_character ), null );
	}
	
	public static Character LoadBrandSelfieCharacter( Characters in_character )
	{
		return LoadCharacter( GetCharacterSelfieSourceFileName( in_character ), null );
	}
	
	/// <summary>
	/// Reads the persisted "&lt;name&gt;_customer" file if it exists, otherwise the template. If
	/// the result's Type is still BRAND_DEFAULT, it is retyped to CUSTOMER and saved at once, so
	/// the next call finds the persisted copy.
	/// </summary>
	public static Character LoadCustomerCharacter( Characters in_character )
	{
		Character character = LoadCharacter( GetCharacterSourceFileName( in_character ), string.Empty + CharacterUtils.CharacterToName( in_character ) + "_customer" );

		// Ensure character is the right type
		if ( character != null && character.Type == CharacterType.BRAND_DEFAULT )
		{
			character.SetType( CharacterType.CUSTOMER );
			SaveCharacter( character );
		}
		
		return character;
	}
	
	public static Character LoadArchiveCharacter( string in_name )
	{
		// Archives have no template, so a missing file gives null.
		return LoadCharacter( null, string.Empty + in_name );
	}

	/// <summary>
	/// Persistent data wins over the template. The existence check adds ".json" itself, but the
	/// parser receives the bare name. Null comes back when both names are empty, when no persistent
	/// file exists and the template name is empty, or when the template parse returns null.
	/// </summary>
	private static Character LoadCharacter( string in_template, string in_persistent )
	{
		// Load from persistent data first
		if ( !string.IsNullOrEmpty( in_persistent ) && RuntimeFileUtils.DoesFileExist( in_persistent + ".json", RuntimeFileUtils.Location.PERSISTENT ) )
		{
			// Load character data
			Character.Data loadedData = JsonUtils.ParseJsonFileFromLocation<Character.Data>( in_persistent, RuntimeFileUtils.Location.PERSISTENT );

			// Create character from data
			Character customerCharacter = new Character( loadedData );

			return customerCharacter;
		}

		// Load the template
		if ( !string.IsNullOrEmpty( in_template ) )
		{
			Character.Data loadedData = JsonUtils.ParseJsonFileFromAsset<Character.Data>( in_template );

			// Create character from template
			if ( loadedData != null )
			{
				Character defaultCharacter = new Character( loadedData );

				return defaultCharacter;
			}
		}
		
		// Nothing found
		return null;
	}
	
	/// <summary>
	/// Deletes every file in the persistent folder whose full path contains the character's name as
	/// a substring. That includes the customer JSON and its textures, since all their names embed
	/// the name.
	/// </summary>
	public static void DeleteCharacter( Characters in_character )
	{
		string[] files = Directory.GetFiles( RuntimeFileUtils.BuildLocationFilePath( RuntimeFileUtils.Location.PERSISTENT ) );
		string[] matches = Array.FindAll< string >( files, ( string f ) => { return f.Contains( CharacterUtils.CharacterToName( in_character ) ); } );
		Array.ForEach< string >( matches, ( string f ) => { File.Delete( f ); } );
	}

	/// <summary>
	/// Order matters here. PrepareForArchive writes the hair texture, that file is moved to
	/// "&lt;archiveName&gt;_hair.png", and the JSON is written under archiveName with Type
	/// ARCHIVED. These are the names the helpers give an ARCHIVED character named archiveName, so
	/// LoadArchiveCharacter(archiveName) later finds both files.
	/// </summary>
	public static bool ArchiveCharacter( string archiveName, Character in_character )
	{
		// Make sure character is okay to save
		if ( in_character.IsReadOnly() )
			return false;

		// Prepare character for archiving
		in_character.PrepareForArchive();
		
		// Get file names
		string charTexture = GetHairTexturePersistenceFileName( in_character ) + ".png";
		
		// Move files
		RuntimeFileUtils.MoveFile( charTexture, archiveName + "_hair.png", RuntimeFileUtils.Location.PERSISTENT, true );
		
		// Save character under the archive type and name, then restore its own
		CharacterType originalType = in_character.Type;
		string originalName = in_character.Name;
		in_character.Type = CharacterType.ARCHIVED;
		in_character.Name = archiveName;
		RuntimeFileUtils.SaveDataToJsonFile<Character>( archiveName, RuntimeFileUtils.Location.PERSISTENT, in_character );
		// Restoring Type and Name keeps the live character pointing at its customer files after
		// the archive write.
		in_character.Type = originalType;
		in_character.Name = originalName;

		return true;
	}

	/// <summary>
	/// The file name follows Type: a CUSTOMER writes "&lt;name&gt;_customer" and an ARCHIVED
	/// character writes its Name.
	/// </summary>
	public static bool SaveCharacter( Character in_character )
	{
		// Make sure character is okay to save
		if ( in_character.IsReadOnly() )
			return false;
		
		// Get characters persistence file name
		string fileName = GetCharacterPersistenceFileName( in_character );

		// Save it to persistence
		RuntimeFileUtils.SaveDataToJsonFile<Character>( fileName, RuntimeFileUtils.Location.PERSISTENT, in_character );
		
		return true;
	}
	
	/// <summary>
	/// The JSON itself gets ".json" added, while each texture gets ".png"
	/// added.
	/// </summary>
	public static bool DeleteCharacter( Character in_character )
	{
		// Make sure character is okay to delete
		if ( in_character.IsReadOnly() )
			return false;
		
		// Delete asset files
		RuntimeFileUtils.DeleteFile( GetCharacterPersistenceFileName( in_character ) + ".json" );
		RuntimeFileUtils.DeleteFile( GetHairTexturePersistenceFileName( in_character ) + ".png" ); // Hair
		RuntimeFileUtils.DeleteFile( GetStubbleTexturePersistenceFileName( in_character ) + ".png" ); // Stubble
		RuntimeFileUtils.DeleteFile( GetMakeUpTexturePersistenceFileName( in_character ) + ".png" ); // MakeUp
		RuntimeFileUtils.DeleteFile( GetNailsTexturePersistenceFileName( in_character ) + ".png" ); // Nails

		return true;
	}

	/// <summary>
	/// For BRAND_DEFAULT the switch falls through to the empty string. A CUSTOMER character maps to
	/// "&lt;name&gt;_customer", and an ARCHIVED one named "slot1" maps to "slot1".
	/// </summary>
	public static string GetCharacterPersistenceFileName( Character in_character )
	{
		switch ( in_character.Type )
		{
		case CharacterType.CUSTOMER:
			return CharacterUtils.CharacterToName( in_character.Char ) + "_customer";
		case CharacterType.ARCHIVED:
			return in_character.Name;
		}
		
		return string.Empty;
	}

	public static string GetHairTexturePersistenceFileName( Character in_character )
	{
		switch ( in_character.Type )
		{
		case CharacterType.CUSTOMER:
			return CharacterUtils.CharacterToName( in_character.Char ) + "_customer_hair";
		case CharacterType.ARCHIVED:
			return in_character.Name + "_hair";
		}
		
		return string.Empty;
	}

	public static string GetStubbleTexturePersistenceFileName( Character in_character )
	{
		switch ( in_character.Type )
		{
		case CharacterType.CUSTOMER:
			return CharacterUtils.CharacterToName( in_character.Char ) + "_customer_stubble";
		case CharacterType.ARCHIVED:
			return in_character.Name + "_stubble";
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Make-up and nails textures put a prefix before the name and have no "_customer" part, unlike
	/// hair and stubble.
	/// </summary>
	public static string GetMakeUpTexturePersistenceFileName( Character in_character )
	{
		switch ( in_character.Type )
		{
		case CharacterType.CUSTOMER:
			return "MakeUpPersistent_" + CharacterUtils.CharacterToName( in_character.Char );
		case CharacterType.ARCHIVED:
			return "MakeUpPersistent_" + in_character.Name;
		}
		
		return string.Empty;
	}

	public static string GetNailsTexturePersistenceFileName( Character in_character )
	{
		switch ( in_character.Type )
		{
		case CharacterType.CUSTOMER:
			return "NailsPersistent_" + CharacterUtils.CharacterToName( in_character.Char );
		case CharacterType.ARCHIVED:
			return "NailsPersistent_" + in_character.Name;
		}
		
		return string.Empty;
	}

	public static string GetCharacterSourceFileName( Characters in_character )
	{
		return k_defaultPathPrefix + CharacterUtils.CharacterToName( in_character ) + "_default";
	}

	/// <summary>
	/// Only DRACULAURA has a separate selfie template; every other character reuses its default
	/// template.
	/// </summary>
	public static string GetCharacterSelfieSourceFileName( Characters in_character )
	{
		if ( in_character == Characters.DRACULAURA)
			return k_defaultPathPrefix + CharacterUtils.CharacterToName(in_character) + "_selfie";
		return k_defaultPathPrefix + CharacterUtils.CharacterToName( in_character ) + "_default";
	}
	
	/// <summary>
	/// Level-specific textures live in a subfolder named by the level tag, giving paths like
	/// k_defaultPathPrefix + tag + "/&lt;name&gt;_default_hair".
	/// </summary>
	public static string GetHairSourceFileName( Characters in_character, ExtendedTaggedResources.Levels in_level )
	{
		return k_defaultPathPrefix + ExtendedTaggedResources.TagForLevel( in_level ) + "/" + CharacterUtils.CharacterToName( in_character ) + "_default_hair";
	}

	public static string GetStubbleSourceFileName( Characters in_character, ExtendedTaggedResources.Levels in_level )
	{
		return k_defaultPathPrefix + ExtendedTaggedResources.TagForLevel( in_level ) + "/" + CharacterUtils.CharacterToName( in_character ) + "_default_stubble";
	}
}
