/*
 * Keeps the live accessories and stickers attached to an avatar, turns them into serializable
 * Data, and rebuilds them from that Data. Attachments is the master list of attachments;
 * Accessories, Stickers and Drips are pruned alongside it. UpdateAttachments removes an attachment
 * from all four lists once its state becomes NONE. CreateData records only ATTACHED items. The
 * three ApplyData overloads first clear everything, then instantiate prefabs and bind them to body
 * bones, hand bones or a nail view. The policy set at construction decides whether body
 * accessories are rebuilt, and the last applied data is kept so that skipped accessories can still
 * be saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeRix;
using UnityEngine;
using Spine;
using Spine.Unity;

public class CharacterAttachments
{
	/// <summary>
	/// DISALLOW_ACCESSORIES changes only the CharacterAvatar overload of ApplyData and CreateData;
	/// the hand and nail overloads ignore it.
	/// </summary>
	public enum AttachmentPolicy
	{
		ALLOW_ALL,
		DISALLOW_ACCESSORIES
	};
	
	public class Data
	{
		/// <summary>
		/// OTHER is the first member, so an entry whose attachment matches none of the type checks
		/// in CreateData keeps it as the default.
		/// </summary>
		public enum AttachmentType
		{
			OTHER,
			HAIR,
			BONE
		};
		
		/// <summary>
		/// Serialized form of one attachment. Which fields are filled depends on attachmentType:
		/// strandIndex and strandLength for HAIR, boneName for BONE.
		/// </summary>
		public class AttachmentData
		{
			public string name; // used for accessories
			public string atlas; // used for stickers
			public int sortingOrder; // used for stickers
			public AttachmentType attachmentType;
			public Vector3 positionOffset;
			public Quaternion rotationOffset;
			public Vector3 scaleOffset;
			public string boneName;
			public int strandIndex;
			public float strandLength;

			public AttachmentData()
			{
			}

			/// <summary>
			/// Every field is a value type or a string, so the copy shares no mutable state with
			/// in_data.
			/// </summary>
			public AttachmentData( AttachmentData in_data )
			{
				name = in_data.name;
				atlas = in_data.atlas;
				sortingOrder = in_data.sortingOrder;
				attachmentType = in_data.attachmentType;
				positionOffset = in_data.positionOffset;
				rotationOffset = in_data.rotationOffset;
				scaleOffset = in_data.scaleOffset;
				boneName = in_data.boneName;
				strandIndex = in_data.strandIndex;
				strandLength = in_data.strandLength;
			}
		};

		public List< AttachmentData > accessories = new List< AttachmentData >();
		public List< AttachmentData > stickers = new List< AttachmentData >();

		public Data()
		{
		}

		/// <summary>
		/// Copies both lists entry by entry into new AttachmentData objects. A null in_data or a
		/// null list leaves the matching list empty rather than null.
		/// </summary>
		public Data( Data in_data )
		{
			if ( in_data != null )
			{
				// Accessories
				if ( in_data.accessories != null )
				{
					for ( int i = 0; i < in_data.accessories.Count; ++i )
						accessories.Add( new AttachmentData( in_data.accessories[ i ] ) );
				}
				
				// Stickers
				if ( in_data.stickers != null )
				{
					for ( int i = 0; i < in_data.stickers.Count; ++i )
						stickers.Add( new AttachmentData( in_data.stickers[ i ] ) );
				}
			}
		}
	};

	/// <summary>
	/// One cap of 10 serves both CanAddAccessory and CanAddSticker; each turns false once its own
	/// list holds 10 items.
	/// </summary>
	private const int k_maxAccessories = 10;
	
	// Properties
	public List< Accessory > Accessories { get; private set; }
	public List< MakeUpSticker > Stickers { get; private set; }
	/// <summary>
	/// Drips are pruned alongside Attachments but are left out of CreateData, SetSortingOrder and
	/// AdjustAll.
	/// </summary>
	public List< Attachment > Drips { get; private set; }
	/// <summary>
	/// Every attachment built by ApplyData goes here as well as into Accessories or Stickers, so
	/// this list drives updating, enabling and destruction.
	/// </summary>
	public List< Attachment > Attachments { get; private set; }
	public bool CanAddAccessory { get { return ( Accessories.Count < k_maxAccessories ); } }
	public bool CanAddSticker { get { return ( Stickers.Count < k_maxAccessories ); } }

	private AttachmentPolicy m_attachmentPolicy;
	/// <summary>
	/// The last non-null data given to any ApplyData, kept by reference. Under
	/// DISALLOW_ACCESSORIES, CreateData re-emits its accessories.
	/// </summary>
	private Data m_appliedData;
	
	public CharacterAttachments( AttachmentPolicy policy )
	{
		Accessories = new List< Accessory >();
		Stickers = new List< MakeUpSticker >();
		Attachments = new List< Attachment >();
		Drips = new List< Attachment >();
		m_attachmentPolicy = policy;
	}

	public void EnableAttachments( bool in_enable )
	{
		// The loop starts at Count and decrements before testing, so it visits Count-1 down to 0.
		for ( int i = Attachments.Count; --i >= 0; )
			Attachments[ i ].Transform.gameObject.SetActive( in_enable );
	}

	/// <summary>
	/// Updates each attachment. One that has reached NONE is removed from Accessories, Stickers,
	/// Drips and Attachments, and its GameObject is destroyed. Walking backwards lets RemoveAt(i)
	/// run without skipping the next item.
	/// </summary>
	public void UpdateAttachments()
	{
		for ( int i = Attachments.Count; --i >= 0; )
		{
			Attachment nextAttachment = Attachments[ i ];
			nextAttachment.Update();

			if ( nextAttachment.State == Attachment.AttachmentState.NONE )
			{
				// Remove any accessory or sticker with this attachment
				int index = Accessories.FindIndex( ( Accessory accessory ) => ( nextAttachment == accessory.Attachment ) );
				if ( index >= 0 )
					Accessories.RemoveAt( index );
				
				index = Stickers.FindIndex( ( MakeUpSticker sticker ) => ( nextAttachment == sticker.Attachment ) );
				if ( index >= 0 )
					Stickers.RemoveAt( index );
				
				Drips.Remove( nextAttachment );

				UnityEngine.Object.Destroy( nextAttachment.Transform.gameObject );

				Attachments.RemoveAt( i );
			}
		}
	}
	
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the objects can outlive the cleared
	/// lists briefly.
	/// </summary>
	public void ClearAllAttachments()
	{
		for ( int i = Attachments.Count; --i >= 0; )
			UnityEngine.Object.Destroy( Attachments[ i ].Transform.gameObject );
		Attachments.Clear();
		Stickers.Clear();
		Accessories.Clear();
		Drips.Clear();
	}

	/// <summary>
	/// Every accessory and sticker gets the same order; the saved per-sticker SortingOrder is not
	/// consulted.
	/// </summary>
	public void SetSortingOrder( int in_order )
	{
		for ( int i = 0; i < Accessories.Count; ++i )
			Accessories[ i ].SetSortingOrder( in_order );
		for ( int i = 0; i < Stickers.Count; ++i )
			Stickers[ i ].SetSortingOrder( in_order );
	}
	
	/// <summary>
	/// Records only ATTACHED accessories and stickers; items in any other state are left out of the
	/// saved data. Offsets come from the attachment, and the subclass checks add the strand index
	/// and length for hair, or the bone name for a bone.
	/// </summary>
	public Data CreateData()
	{
		Data data = new Data();
		data.accessories = new List< Data.AttachmentData >();
		data.stickers = new List< Data.AttachmentData >();
		
		// Create data for accessories
		foreach ( Accessory accessory in Accessories )
		{
			// Get state of this accessory
			if ( accessory.Attachment.State != Attachment.AttachmentState.ATTACHED )
				continue;
			
			// Setup accessory data
			Data.AttachmentData accessoryData = new Data.AttachmentData();
			accessoryData.name = accessory.Name;
			
			// Process specific types of attachments
			Attachment attachment = accessory.Attachment;
			accessoryData.positionOffset = attachment.PositionOffset;
			accessoryData.rotationOffset = attachment.RotationOffset;
			accessoryData.scaleOffset = attachment.ScaleOffset;
			if ( attachment is HairAttachment )
			{
				HairAttachment hairAttachment = attachment as HairAttachment;
				
				accessoryData.attachmentType = Data.AttachmentType.HAIR;
				accessoryData.strandIndex = hairAttachment.Strand.Index;
				accessoryData.strandLength = hairAttachment.Length;
			}
			else if ( attachment is BoneAttachment )
			{
				BoneAttachment boneAttachment = attachment as BoneAttachment;
				
				accessoryData.attachmentType = Data.AttachmentType.BONE;
				accessoryData.boneName = boneAttachment.Bone.Data.Name;
			}
			else if ( attachment is TransformAttachment )
			{
				accessoryData.attachmentType = Data.AttachmentType.OTHER;
			}
			
			// Add to list
			data.accessories.Add( accessoryData );
		}

		// If attachment policy disallows creation of new accessories, but still needs the original data for saving
		if ( m_attachmentPolicy == AttachmentPolicy.DISALLOW_ACCESSORIES && m_appliedData != null )
			data.accessories.AddRange( m_appliedData.accessories );

		// Create data for stickers
		foreach ( MakeUpSticker sticker in Stickers )
		{
			// Get state of this accessory
			if ( sticker.Attachment.State != Attachment.AttachmentState.ATTACHED )
				continue;

			// Setup sticker data
			Data.AttachmentData stickerData = new Data.AttachmentData();
			// For a sticker, name holds the sprite name, and atlas and sortingOrder are kept so
			// that ApplyData can rebuild the sprite.
			stickerData.name = sticker.ImageName;
			stickerData.atlas = sticker.Atlas;
			stickerData.sortingOrder = sticker.SortingOrder;

			// Process specific types of attachments
			Attachment attachment = sticker.Attachment;
			stickerData.positionOffset = attachment.PositionOffset;
			stickerData.rotationOffset = attachment.RotationOffset;
			stickerData.scaleOffset = attachment.ScaleOffset;
			if ( attachment is HairAttachment )
			{
				HairAttachment hairAttachment = attachment as HairAttachment;
				
				stickerData.attachmentType = Data.AttachmentType.HAIR;
				stickerData.strandIndex = hairAttachment.Strand.Index;
				stickerData.strandLength = hairAttachment.Length;
			}
			else if ( attachment is BoneAttachment )
			{
				BoneAttachment boneAttachment = attachment as BoneAttachment;

				stickerData.attachmentType = Data.AttachmentType.BONE;
				stickerData.boneName = boneAttachment.Bone.Data.Name;
			}
			else if ( attachment is TransformAttachment )
			{
				stickerData.attachmentType = Data.AttachmentType.OTHER;
			}
			
			// Add to list
			data.stickers.Add( stickerData );
		}
		
		return data;
	}

	/// <summary>
	/// Clearing happens before the null check, so null leaves the avatar bare and returns false
	/// with m_appliedData unchanged. Accessories are matched by sprite in AccessoryBank. Stickers
	/// are always rebuilt as bone attachments, whatever type they were saved with.
	/// </summary>
	public bool ApplyData( Data in_data, CharacterAvatar in_avatar )
	{
		// Clear all attachments
		ClearAllAttachments();

		// Ensure data is valid
		if ( in_data == null )
			return false;
		
		// Create base accessory to duplicate when loading
		m_appliedData = in_data;
		HairHead hair = in_avatar.Hair;
		SkeletonAnimation skeletonAnimation = in_avatar.AnimController.Animation;
		
		if ( m_attachmentPolicy != AttachmentPolicy.DISALLOW_ACCESSORIES )
		{
			// The bank is parsed again on each call. A saved accessory whose name matches no
			// template's sprite is skipped.
			Accessory.Data[] accessoryTemplates = JsonUtils.ParseJsonFileFromAsset< Accessory.Data[] >( "Metadata/AccessoryBank" );
			Accessory baseAccessory = Resources.Load< Accessory >("Prefabs/Accessories/Accessory");
			// Instantiate copies the active state, so deactivating the base makes each instance
			// start inactive until its attachment is bound and it is activated below.
			baseAccessory.gameObject.SetActive( false );
			foreach ( Data.AttachmentData accessoryData in in_data.accessories )
			{
				// Find our accessory from the accessory template data, using the accessory Name that was saved
				Accessory.Data accessoryTemplate = Array.Find( accessoryTemplates, ( Accessory.Data _accessory ) => { return _accessory.sprite == accessoryData.name; } );
				if ( accessoryTemplate == null )
					continue;

				// Create and setup the accessory from template
				Accessory accessory = UnityEngine.Object.Instantiate< Accessory >( baseAccessory );
				accessory.SetAccessory( accessoryTemplate );
				accessory.gameObject.hideFlags = HideFlags.HideInHierarchy; // Set a Hide flag so it doesn't clutter the Editor Hierarchy
				
				// Create/Recreate the attachment
				Attachment attachment = null;
				// A continue inside this switch continues the foreach. HAIR entries without a
				// matching root and all OTHER entries are therefore destroyed and not restored.
				switch ( accessoryData.attachmentType )
				{
				case Data.AttachmentType.HAIR:
				{
					// Recreate the hair strand first
					HairRoot hairRoot = Array.Find< HairRoot >( hair.HairRoots, ( HairRoot root ) => { return ( root.HairIndex == accessoryData.strandIndex ); } );
					if ( hairRoot == null )
					{
						UnityEngine.Object.Destroy( accessory.gameObject );
						continue;
					}
					HairStrand strand = hairRoot.Strand;
					
					attachment = new HairAttachment( accessory.transform ) { Strand = strand, Length = accessoryData.strandLength, PositionOffset = accessoryData.positionOffset, RotationOffset = accessoryData.rotationOffset, ScaleOffset = accessoryData.scaleOffset };
					attachment.SetState( Attachment.AttachmentState.ATTACHED );

					break;
				}

				case Data.AttachmentType.BONE:
				{
					attachment = new BoneAttachment( accessory.transform ) { Animator = skeletonAnimation, Bone = skeletonAnimation.Skeleton.FindBone( accessoryData.boneName ), PositionOffset = accessoryData.positionOffset, RotationOffset = accessoryData.rotationOffset, ScaleOffset = accessoryData.scaleOffset };
					attachment.SetState( Attachment.AttachmentState.ATTACHED );

					break;
				}

				// Destroy if we couldn't assign anything
				default:
				{
					UnityEngine.Object.Destroy( accessory.gameObject );
					continue;
				}
				}

				// Un-hide the gameObject
				accessory.Attachment = attachment;
				Accessories.Add( accessory );
				Attachments.Add( attachment );
				accessory.gameObject.SetActive( true );
			}
		}
		
		// Each sticker clone gets its saved sprite, and its saved sorting order goes straight onto
		// the SpriteRenderer.
		GameObject baseSticker = Resources.Load< GameObject >("Prefabs/MakeUp/MakeUpSticker");
		foreach ( Data.AttachmentData stickerData in in_data.stickers )
		{
			GameObject spriteObject = UnityEngine.Object.Instantiate< GameObject >( baseSticker );
			spriteObject.hideFlags = HideFlags.HideInHierarchy;
			
			// Recreate the attachment
			BoneAttachment attachment = new BoneAttachment( spriteObject.transform ) { Animator = skeletonAnimation, Bone = skeletonAnimation.Skeleton.FindBone( stickerData.boneName ), PositionOffset = stickerData.positionOffset, RotationOffset = stickerData.rotationOffset, ScaleOffset = stickerData.scaleOffset };
			attachment.SetState( Attachment.AttachmentState.ATTACHED );
			
			// Set sticker parameters
			MakeUpSticker sticker = spriteObject.GetComponent< MakeUpSticker >();
			sticker.Attachment = attachment;
			sticker.ImageName = stickerData.name;
			sticker.Atlas = stickerData.atlas;
			sticker.SortingOrder = stickerData.sortingOrder;

			// Setup sprite
			UISpriteSetter setter = spriteObject.GetComponentInChildren< UISpriteSetter >();
			setter.m_atlas = stickerData.atlas;
			setter.SetSprite( stickerData.name );

			SpriteRenderer renderer = spriteObject.GetComponentInChildren<SpriteRenderer>();
			renderer.sortingOrder = stickerData.sortingOrder;
			
			// Add to list
			Stickers.Add( sticker );
			Attachments.Add( attachment );
		}

		return true;
	}

	/// <summary>
	/// Only BONE entries are rebuilt. Each accessory prefab is loaded by its saved name from
	/// Prefabs/Accessories rather than looked up in AccessoryBank.
	/// </summary>
	public bool ApplyData( Data in_data, CharacterHandAvatar in_avatar )
	{
		// Clear all attachments
		ClearAllAttachments();
		
		// Ensure data is valid
		if ( in_data == null )
			return false;
		
		// Create base accessory to duplicate when loading
		m_appliedData = in_data;
		SkeletonAnimation skeletonAnimation = in_avatar.AnimController.Animation;
		
		foreach ( Data.AttachmentData accessoryData in in_data.accessories )
		{
			// Only support BONE attachments atm
			if ( accessoryData.attachmentType != Data.AttachmentType.BONE )
				continue;
			
			// Create and setup the accessory from template
			Accessory baseAccessory = Resources.Load< Accessory >("Prefabs/Accessories/" + accessoryData.name);
			Accessory accessory = UnityEngine.Object.Instantiate( baseAccessory );
			// Copying the prefab's name drops the "(Clone)" suffix that Instantiate appends.
			accessory.name = baseAccessory.name;
			accessory.gameObject.hideFlags = HideFlags.HideInHierarchy; // Set a Hide flag so it doesn't clutter the Editor Hierarchy
			
			// Create/Recreate the attachment
			Attachment attachment = new BoneAttachment( accessory.transform ) { Animator = skeletonAnimation, 
				Bone = skeletonAnimation.Skeleton.FindBone( accessoryData.boneName ), 
				PositionOffset = accessoryData.positionOffset, RotationOffset = accessoryData.rotationOffset, ScaleOffset = accessoryData.scaleOffset };
			attachment.SetState( Attachment.AttachmentState.ATTACHED );

			accessory.Attachment = attachment;
			Accessories.Add( accessory );
			Attachments.Add( attachment );
		}
		
		foreach ( Data.AttachmentData stickerData in in_data.stickers )
		{
			// Only support BONE attachments atm
			if ( stickerData.attachmentType != Data.AttachmentType.BONE )
				continue;

			// Create and setup the sticker from template
			MakeUpSticker baseSticker = Resources.Load< MakeUpSticker >("Prefabs/MakeUp/MakeUpSticker");
			MakeUpSticker sticker = UnityEngine.Object.Instantiate( baseSticker );
			sticker.name = baseSticker.name;
			sticker.gameObject.hideFlags = HideFlags.HideInHierarchy; // Set a Hide flag so it doesn't clutter the Editor Hierarchy
			
			// Create/Recreate the attachment
			Attachment attachment = new BoneAttachment( sticker.transform ) { Animator = skeletonAnimation, 
				Bone = skeletonAnimation.Skeleton.FindBone( stickerData.boneName ), 
				PositionOffset = stickerData.positionOffset, RotationOffset = stickerData.rotationOffset, ScaleOffset = stickerData.scaleOffset };
			attachment.SetState( Attachment.AttachmentState.ATTACHED );
			
			MakeUpSticker makeUpSticker = sticker.GetComponent<MakeUpSticker>();
			makeUpSticker.Attachment = attachment;
			makeUpSticker.ImageName = stickerData.name;
			makeUpSticker.Atlas = stickerData.atlas;
			makeUpSticker.SortingOrder = stickerData.sortingOrder;
			// The saved order is stored on the sticker, but SetSortingOrder then applies the hand
			// avatar's order.
			makeUpSticker.SetSortingOrder( in_avatar.SortingOrder );
			
			// Setup sprite
			UISpriteSetter setter = sticker.GetComponentInChildren< UISpriteSetter >();
			setter.m_atlas = stickerData.atlas;
			setter.SetSprite( stickerData.name );
			
			// Add to list
			Stickers.Add( sticker );
			Attachments.Add( attachment );
		}
		
		return true;
	}

	/// <summary>
	/// Like the hand overload, this keeps only entries saved as BONE. Each one is bound to the nail
	/// view's transform through a TransformAttachment rather than to a bone.
	/// </summary>
	public bool ApplyData( Data in_data, NailView in_nailView, string in_nailBone )
	{
		// Clear all attachments
		ClearAllAttachments();
		
		// Ensure data is valid
		if ( in_data == null )
			return false;
		
		// Create base accessory to duplicate when loading
		m_appliedData = in_data;
		
		foreach ( Data.AttachmentData accessoryData in in_data.accessories )
		{
			// Only support BONE attachments atm
			if ( accessoryData.attachmentType != Data.AttachmentType.BONE )
				continue;
			
			// Create and setup the accessory from template
			Accessory baseAccessory = Resources.Load< Accessory >("Prefabs/Accessories/" + accessoryData.name);
			Accessory accessory = UnityEngine.Object.Instantiate( baseAccessory );
			accessory.name = baseAccessory.name;
			accessory.gameObject.hideFlags = HideFlags.HideInHierarchy; // Set a Hide flag so it doesn't clutter the Editor Hierarchy
			
			// Create/Recreate the attachment
			Attachment attachment = new TransformAttachment( accessory.transform, in_nailView.transform ) { PositionOffset = accessoryData.positionOffset, RotationOffset = accessoryData.rotationOffset, ScaleOffset = accessoryData.scaleOffset };
			attachment.SetState( Attachment.AttachmentState.ATTACHED );
			
			accessory.Attachment = attachment;
			Accessories.Add( accessory );
			Attachments.Add( attachment );
		}
		
		foreach ( Data.AttachmentData stickerData in in_data.stickers )
		{
			// Only support BONE attachments atm
			if ( stickerData.attachmentType != Data.AttachmentType.BONE )
				continue;
			
			// Create and setup the sticker from template
			MakeUpSticker baseSticker = Resources.Load< MakeUpSticker >("Prefabs/MakeUp/MakeUpSticker");
			MakeUpSticker sticker = UnityEngine.Object.Instantiate( baseSticker );
			sticker.name = baseSticker.name;
			sticker.gameObject.hideFlags = HideFlags.HideInHierarchy; // Set a Hide flag so it doesn't clutter the Editor Hierarchy
			
			// Create/Recreate the attachment
			Attachment attachment = new TransformAttachment( sticker.transform, in_nailView.transform ) { PositionOffset = stickerData.positionOffset, RotationOffset = stickerData.rotationOffset, ScaleOffset = stickerData.scaleOffset };
			attachment.SetState( Attachment.AttachmentState.ATTACHED );
			
			MakeUpSticker makeUpSticker = sticker.GetComponent<MakeUpSticker>();
			makeUpSticker.Attachment = attachment;
			makeUpSticker.ImageName = stickerData.name;
			makeUpSticker.Atlas = stickerData.atlas;
			makeUpSticker.SortingOrder = stickerData.sortingOrder;
			// Nail stickers are drawn at order 0 after the saved order is stored.
			makeUpSticker.SetSortingOrder( 0 );
			
			// Setup sprite
			UISpriteSetter setter = sticker.GetComponentInChildren< UISpriteSetter >();
			setter.m_atlas = stickerData.atlas;
			setter.SetSprite( stickerData.name );
			
			// Add to list
			Stickers.Add( sticker );
			Attachments.Add( attachment );
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies the same adjustment to every sticker attachment and then every accessory attachment.
	/// </summary>
	public void AdjustAll( Attachment.Adjustment in_adjustment )
	{
		if ( Stickers != null )
		{
			for ( int i = 0; i < Stickers.Count; ++i )
				Stickers[ i ].Attachment.Adjust( in_adjustment );
		}

		if ( Accessories != null )
		{
			for ( int i = 0; i < Accessories.Count; ++i )
				Accessories[ i ].Attachment.Adjust( in_adjustment );
		}
	}
}
