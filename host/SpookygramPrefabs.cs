using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The photo feed's prefabs: the feed and its posts, the delete question, and the screens that
    /// make a post. Blank: no art. Buttons are pressed by their message (or name) as typed.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The height of one post in the feed, in canvas units.
        /// </summary>
        private const float k_spookygramPostHeight = 1000f;

        /// <summary>
        /// UISpookygram: "Container" holds the feed (a viewport over the posts' column, and the
        /// text shown when there are none) and the "quit" button.
        /// </summary>
        private static GameObject BuildSpookygram(string in_path)
        {
            GameObject root = DialogRoot(in_path);
            root.AddComponent<UISpookygram>();
            GameObject container = root.transform.Find("Container").gameObject;
            GameObject feed = LobbyUIChild(container, "Feed");
            GameObject viewport = LobbyUIChild(feed, "Viewport");
            GameObject content = LobbyUIChild(viewport, "Content");
            content.AddComponent<VerticalLayoutGroup>();
            UISpookygramFeed feedScript = feed.AddComponent<UISpookygramFeed>();
            LobbySetField(feedScript, "m_viewport", viewport.GetComponent<RectTransform>());
            LobbySetField(feedScript, "m_content", content.GetComponent<RectTransform>());
            LobbySetField(feedScript, "m_noPostsText", LobbyLocalisedText(LobbyUIChild(feed, "NoPostsText")).gameObject);
            LobbyButton(container, "Quit_Button", "quit");
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// UISpookygramPost: its frame, its likes, "play" for a video and "delete", which asks
        /// first.
        /// </summary>
        private static GameObject BuildSpookygramPost(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<LayoutElement>().preferredHeight = k_spookygramPostHeight;
            UISpookygramPost post = SpookygramFrame<UISpookygramPost>(root);
            LobbySetField(post, "m_likesText", LobbyLocalisedText(LobbyUIChild(root, "Likes")));
            LobbySetField(post, "m_playAction", LobbyButton(root, "Play_Button", "play").AddComponent<FAMoviePlay>());
            LobbyButton(root, "Delete_Button", "delete").AddComponent<FASpookygramDeletePost>().AskForConfirmation = true;
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// The delete question: "confirm" deletes the post and closes it; back or "cancel" keeps
        /// the post.
        /// </summary>
        private static GameObject BuildSpookygramConfirmDelete(string in_path)
        {
            GameObject root = DialogRoot(in_path);
            root.AddComponent<UISpookygramConfirmDelete>();
            GameObject container = root.transform.Find("Container").gameObject;
            GameObject confirm = LobbyButton(container, "Confirm_Button", "confirm");
            confirm.AddComponent<FASpookygramDeletePost>();
            confirm.AddComponent<FAPopState>();
            LobbyButton(container, "Cancel_Button", "cancel").AddComponent<FAPopState>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// UISpookygramCreateVideoPost: the frame, "play", "confirm", and the share panel.
        /// </summary>
        private static GameObject BuildSpookygramCreateVideoPost(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            UISpookygramCreateVideoPost screen = root.AddComponent<UISpookygramCreateVideoPost>();
            GameObject container = LobbyUIChild(root, "AspectRatioContainer");
            LobbySetField(screen, "m_frame", SpookygramFrame<UISpookygramFrame>(LobbyUIChild(container, "Frame")));
            LobbySetField(screen, "m_playAction", LobbyButton(container, "Play_Button", "play").AddComponent<FAMoviePlay>());
            SpookygramCreateButtons(screen, container);
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// A frame: the photo, and the character's badge with its icon and name.
        /// </summary>
        private static T SpookygramFrame<T>(GameObject in_object) where T : UISpookygramFrame
        {
            T frame = in_object.AddComponent<T>();
            LobbySetField(frame, "m_image", LobbyUIChild(in_object, "Image").AddComponent<RawImage>());
            GameObject badge = LobbyUIChild(in_object, "Badge");
            GameObject icon = LobbyUIChild(badge, "Icon");
            icon.AddComponent<Image>();
            LobbySetField(frame, "m_characterIcon", icon.AddComponent<UISpriteSetter>());
            LobbySetField(frame, "m_characterName", LobbyUIChild(badge, "Name").AddComponent<TextMeshProUGUI>());
            return frame;
        }

        /// <summary>
        /// What both post makers have: "confirm", and the share panel with "share" (the phone's
        /// share sheet), "facebook" and "done" (on to the feed).
        /// </summary>
        private static void SpookygramCreateButtons(UIBase in_screen, GameObject in_container)
        {
            GameObject confirm = LobbyButton(in_container, "Confirm_Button", "confirm");
            confirm.AddComponent<FASpookygramConfirmPost>();
            LobbySetField(in_screen, "m_confirmButton", confirm.AddComponent<CanvasGroup>());

            GameObject panel = LobbyUIChild(in_container, "SharePanel");
            LobbySetField(in_screen, "m_sharePanel", panel.AddComponent<CanvasGroup>());
            GameObject icon = LobbyUIChild(panel, "ShareIcon");
            icon.AddComponent<Image>();
            LobbySetField(in_screen, "m_shareIcon", icon.AddComponent<UISpriteSetter>());
            FASpookygramSharePost share = LobbyButton(panel, "Share_Button", "share").AddComponent<FASpookygramSharePost>();
            FASpookygramSharePost facebook = LobbyButton(panel, "Facebook_Button", "facebook").AddComponent<FASpookygramSharePost>();
            LobbySetField(facebook, "m_shareType", FASpookygramSharePost.ShareType.FACEBOOK);
            LobbySetField(in_screen, "m_shareActions", new[] { share, facebook });
            LobbyButton(panel, "Done_Button", "done").AddComponent<FASpookygramLaunchSpookygram>();
        }
    }
}
