using System.Collections.Generic;
using System.IO;
using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The photo feed's prefabs: the feed and its posts, the delete question, and the screens that
    /// make a post; and the salon's photo tool that starts one. Blank: no art. Buttons are pressed
    /// by their message (or name) as typed.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The height of one post in the feed, in canvas units.
        /// </summary>
        private const float k_spookygramPostHeight = 1000f;

        /// <summary>
        /// The side of a post's square photo, in canvas units.
        /// </summary>
        private const float k_spookygramPhotoSize = 720f;

        /// <summary>
        /// The salon's photo tool: the camera that renders the customer, and on the accessories
        /// table the "Camera" button (CameraTool), pressed by its name.
        /// </summary>
        private static void BuildSalonCameraTool(List<GameObject> in_roots, GameObject in_canvas)
        {
            LobbyRoot(in_roots, "RenderCamera").AddComponent<RenderCamera>();
            GameObject button = LobbyUIChild(in_canvas.transform.Find("UIHairSalonAccessorize").gameObject, "Camera");
            button.AddComponent<UIButtonInteractionController>();
            button.AddComponent<CameraTool>();
        }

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
            root.AddComponent<SpookygramReporter>();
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
        /// The delete question, with its title and body labels (it prints them): "confirm" deletes
        /// the post and closes it; back or "cancel" keeps the post.
        /// </summary>
        private static GameObject BuildSpookygramConfirmDelete(string in_path)
        {
            GameObject root = DialogRoot(in_path);
            root.AddComponent<UISpookygramConfirmDelete>();
            GameObject container = root.transform.Find("Container").gameObject;
            LobbyLocalisedText(LobbyUIChild(container, "Title")).m_key = MasterTextKeys.k_titleDeletePost;
            LobbyLocalisedText(LobbyUIChild(container, "Body")).m_key = MasterTextKeys.k_bodyDeletePost;
            root.AddComponent<TextReporter>();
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
        /// UISpookygramCreateImagePost: the frame the stickers go on, the stickers' panel the
        /// pickers are listed in, "confirm", and the share panel.
        /// </summary>
        private static GameObject BuildSpookygramCreateImagePost(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            UISpookygramCreateImagePost screen = root.AddComponent<UISpookygramCreateImagePost>();
            GameObject container = LobbyUIChild(root, "AspectRatioContainer");
            LobbySetField(screen, "m_aspectRatioContainer", container.GetComponent<RectTransform>());
            LobbySetField(screen, "m_frame", SpookygramFrame<UISpookygramFrame>(LobbyUIChild(container, "Frame")));
            GameObject panel = LobbyUIChild(container, "StickersPanel");
            LobbySetField(screen, "m_stickersPanel", panel.GetComponent<RectTransform>());
            LobbySetField(screen, "m_stickersContent", LobbyUIChild(panel, "Content").GetComponent<RectTransform>());
            SpookygramCreateButtons(screen, container);
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// A sticker placed on the photo.
        /// </summary>
        private static GameObject BuildSpookygramSticker(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            root.AddComponent<UISpriteSetter>();
            root.AddComponent<SpookygramSticker>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// A sticker's button in the panel, pressed by its name ("Picker-" and the sticker): a
        /// locked sticker answers through its lock before it is placed, and the coin dialog shows
        /// the button's graphic.
        /// </summary>
        private static GameObject BuildSpookygramStickerPicker(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<ImageGraphicProvider>();
            root.AddComponent<FALockedButtonController>();
            UISpookygramSticker picker = root.AddComponent<UISpookygramSticker>();
            LobbySetField(picker, "m_flowAction", root.AddComponent<FASpookygramAddSticker>());
            LobbySetField(picker, "m_spriteSetter", root.AddComponent<UISpriteSetter>());
            root.AddComponent<TutorialTrackerMono>();
            root.AddComponent<InterleaverSortType>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// A frame: the photo, at its size, and the character's badge with its icon and name.
        /// </summary>
        private static T SpookygramFrame<T>(GameObject in_object) where T : UISpookygramFrame
        {
            T frame = in_object.AddComponent<T>();
            GameObject image = LobbyUIChild(in_object, "Image");
            RectTransform rect = image.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(k_spookygramPhotoSize, k_spookygramPhotoSize);
            LobbySetField(frame, "m_image", image.AddComponent<RawImage>());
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

    /// <summary>
    /// Stands in for the feed's screen: prints the posts when the feed opens and when they change
    /// (a player's post with its image file's size, and its video), and the files of a post that
    /// is gone once they are deleted.
    /// </summary>
    public class SpookygramReporter : MonoBehaviour
    {
        private Spookygram.Post[] m_posts;

        private void LateUpdate()
        {
            Spookygram.Post[] posts = Spookygram.GetInstance().GetPosts();
            if (m_posts != null && posts.Length == m_posts.Length)
            {
                return;
            }

            foreach (Spookygram.Post post in m_posts ?? posts)
            {
                if (post.Data.isUserGenerated && !File.Exists(post.Data.imagePath))
                {
                    Debug.Log("Deleted " + post.Data.imagePath + (post.IsVideo && !File.Exists(post.Data.videoPath) ? " and " + post.Data.videoPath : string.Empty));
                }
            }

            m_posts = posts;
            Debug.Log("Feed: " + posts.Length + " posts");
            foreach (Spookygram.Post post in posts)
            {
                string image = post.Data.isUserGenerated ? post.Data.imagePath + " (" + new FileInfo(post.Data.imagePath).Length + " bytes)" : post.Data.imagePath + " (preset)";
                Debug.Log("Post " + post.Data.character + " " + image + (post.IsVideo ? " video " + post.Data.videoPath : string.Empty));
            }
        }
    }
}
