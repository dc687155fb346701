/*
 * Binds one post to the frame. SetPost unloads the previously bound post, then sets the character,
 * image, likes text and video action. A null post leaves the view unbound, with its old visuals
 * still shown.
 */
using LordeRix;
using UnityEngine;

public class UISpookygramPost : UISpookygramFrame
{
	public const string k_defaultLikesKey	= "BRAND_NAME";
	public const string k_likesKey			= "POST_LIKES";

	[Header("Spookygram Post")]
	[SerializeField]
	private TextLocalisationMono	m_likesText;
	[SerializeField]
	private FAMoviePlay				m_playAction;

	private Spookygram.Post	m_post = null;

	public Spookygram.Post Post { get { return m_post; } }

	public void SetPost(Spookygram.Post in_post)
	{
		// Reset post
		if (m_post != null)
		{
			m_post.Unload();
		}

		m_post = in_post;
		if (m_post == null)
		{
			return;
		}

		// Retrieve data
		var user = m_post.Data.isUserGenerated;

		// Set character
		SetCharacter(m_post.Data.character);

		// Set image
		Image.texture = m_post.GetImage();

		// Set text
		if (user)
		{
			// User-generated posts show their like count under the likes key; others show the
			// default key's text.
			m_likesText.SetText(k_likesKey, m_post.GetLikes());
		}
		else
		{
			m_likesText.SetText(k_defaultLikesKey);
		}

		// Set video
		m_playAction.SetMoviePath(m_post.Data.videoPath);
		// The movie path is always set, but the play action is active only for video posts.
		m_playAction.gameObject.SetActive(m_post.IsVideo);
	}
}
