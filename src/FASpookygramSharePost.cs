/*
 * Shares a Spookygram post through either the system share plugin or FacebookService, depending on
 * the serialized share type. A post counts as a video when its video path is non-empty, and then
 * the video is shared instead of the image. After sharing, it logs an analytics event describing
 * the post and sends a "shares" event to the StatService. Post data has to be set with SetPostData
 * before Execute.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FASpookygramSharePost : MonoBehaviour, IFlowActionMono
{
	public enum ShareType
	{
		GENERIC,
		FACEBOOK
	}

	/// <summary>
	/// Keys for alternative share texts. One is picked at random for each generic share, because
	/// the int overload of Random.Range gives 0 or 1 here.
	/// </summary>
	private readonly static string[]	k_shareTextKeys	= new string[]{ "TEXT_SPOOKYGRAM_SHARE_VAR1", "TEXT_SPOOKYGRAM_SHARE_VAR2" }; 

	[SerializeField]
	private ShareType		m_shareType;
	private Spookygram.PostData	m_postData;


	public ShareType GetShareType()
	{
		return m_shareType;
	}

	public void SetPostData( Spookygram.PostData postData )
	{
		m_postData = postData;
	}

	public FlowActionResult Execute( FlowState state )
	{
		return Execute( m_postData, m_shareType );
	}
	
	public static FlowActionResult Execute( Spookygram.PostData postData, ShareType shareType )
	{
		LordeRix.LocalisationService localisation = LordeRix.GlobalDirector.Service<LordeRix.LocalisationService>();

		bool hasVideo = !string.IsNullOrEmpty( postData.videoPath );
		switch( shareType )
		{
		case ShareType.GENERIC :
			string title = localisation.GetLocalisedText( "TITLE_SHARE" );
			string shareText = localisation.GetLocalisedText( k_shareTextKeys[ Random.Range( 0, k_shareTextKeys.Length ) ] ) + " " + localisation.GetLocalisedText( "TEXT_SHARE_HASHTAG" ) + "\n" + string.Format( localisation.GetLocalisedText( "TEXT_SHARE_LINK" ), "https://go.onelink.me/ONELINK_ID?pid=Photo_Share" );
			if( hasVideo )
			{
                TabTale.Plugins.PSDK.PSDKMgr.Instance.GetShare().ShareVideo( postData.videoPath );
			}
			else
			{
                TabTale.Plugins.PSDK.PSDKMgr.Instance.GetShare().ShareImage( postData.imagePath );
			}
			break;
		case ShareType.FACEBOOK :
			// Facebook receives the hashtag text and whichever media path matches the post type.
			LordeRix.GlobalDirector.Service<FacebookService>().Share( hasVideo ? FacebookService.MediaType.VIDEO : FacebookService.MediaType.PHOTO, localisation.GetLocalisedText( "TEXT_SHARE_HASHTAG" ), hasVideo ? postData.videoPath : postData.imagePath  );
			break;
		}
		SendShareMetrics( postData, shareType, hasVideo );
		LordeRix.GlobalDirector.Service<StatService>().HandleEvent( "shares" );

		return FlowActionResult.EXECUTED;
	}


	private static void SendShareMetrics( Spookygram.PostData postData, ShareType shareType, bool isVideo )
	{
		bool isSelfie = SceneManager.GetActiveScene().name.Contains( "Selfie" );
		string lengthType = isSelfie ? "selfie" : "monstagram";
		string mediaType = isVideo ? "video" : "photo";
		string eventName = shareType == ShareType.FACEBOOK ? "Social_Share_Completed_FB" : "Social_Share_Completed_OS";
		// Joins scene kind, media kind and character name. For example, a video shared in a scene
		// whose name contains "Selfie" gives "selfie_video_" followed by the character's name.
		string postType = string.Format( "{0}_{1}_{2}", lengthType, mediaType, CharacterUtils.CharacterToName( postData.character ) );
		LordeRix.GlobalDirector.Service< AnalyticsService >().LogEvent( eventName, new object[]{ SceneManager.GetActiveScene().name, postType } );
	}
}
