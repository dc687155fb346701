using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The event photo shoot scene "Event": the cameras, the markers the customer and her two
    /// friends stand on, the photobooth background, the event screens and the scene's director;
    /// and the gift box and reward prefabs. Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The arrangements EventSceneController places the avatars on, each named with the count
        /// of avatars (the customer and both friends, EventDirector.cs:85-100).
        /// </summary>
        private static readonly string[] k_eventArrangements = { "PreShoot3", "Arrangement3" };
        private static readonly string[] k_eventMarkers = { "Left", "Middle", "Right" };
        private const int k_eventPhotoFrames = 3;

        /// <summary>
        /// Built as LobbyScene builds the lobby: every root inactive until filled in, then switched
        /// on; the director last.
        /// </summary>
        private static void BuildEvent()
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();

            GameObject mainCamera = LobbyRoot(roots, "Main Camera");
            mainCamera.AddComponent<Camera>();
            GameObject uiCamera = LobbyRoot(roots, "ForegroundUICamera");
            Camera foregroundCamera = uiCamera.AddComponent<Camera>();

            // The camera the photos are rendered through (UIEventPhotos.cs:150).
            GameObject renderCamera = LobbyRoot(roots, "RenderCamera");
            renderCamera.AddComponent<Camera>();
            renderCamera.AddComponent<RenderCamera>();

            GameObject arrangements = LobbyRoot(roots, "CharacterArrangements");
            foreach (string arrangement in k_eventArrangements)
            {
                GameObject set = Child(arrangements, arrangement);
                foreach (string marker in k_eventMarkers)
                {
                    Child(set, marker);
                }
            }
            LobbyRoot(roots, "EventSceneController").AddComponent<EventSceneController>();

            // The friends' own settings (AnimationSettings/Event_*Avatar) load blank, so every
            // avatar takes the scene's.
            LobbyRoot(roots, "CharacterAnimationSettings").AddComponent<CharacterAnimationSettingsMono>().Settings = LobbyAnimationSettings();

            GameObject canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(canvas, foregroundCamera);
            BuildEventBackground(canvas);
            BuildEventMain(canvas);
            BuildEventPhotos(canvas);

            LobbyOpenRoots(roots);

            new GameObject("EventDirector").AddComponent<EventDirector>();
        }

        /// <summary>
        /// The PhotoboothBackground: the image it slides in and out, with the "OverlayBottom" it
        /// tints, two backgrounds and their overlay colours.
        /// </summary>
        private static void BuildEventBackground(GameObject in_canvas)
        {
            GameObject booth = LobbyUIChild(in_canvas, "PhotoboothBackground");
            GameObject image = LobbyUIChild(booth, "Background");
            Image background = image.AddComponent<Image>();
            image.AddComponent<LordeRix.UISpriteSetter>();
            LobbyUIChild(image, "OverlayBottom").AddComponent<Image>();

            PhotoboothBackground photobooth = booth.AddComponent<PhotoboothBackground>();
            LobbySetField(photobooth, "m_background", background);
            LobbySetField(photobooth, "m_backgroundSprites", new[] { "Background_Photobooth_01", "Background_Photobooth_02" });
            LobbySetField(photobooth, "m_overlayColours", new[] { Color.white, Color.black });
            booth.AddComponent<BackgroundReporter>();
        }

        /// <summary>
        /// UIEventMain: UI with the photo button and the debug button.
        /// </summary>
        private static void BuildEventMain(GameObject in_canvas)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UIEventMain");
            GameObject container = LobbyUIChild(screen, "UI");
            screen.AddComponent<UIEventMain>();
            LobbyButton(container, "Photo_Button", "photo");
            DebugButton(container);
        }

        /// <summary>
        /// UIEventPhotos: UI with the photo frames (each a button that makes the event's post), their
        /// speech bubbles, the background tool, and the scrolling rainbow over its background.
        /// </summary>
        private static void BuildEventPhotos(GameObject in_canvas)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UIEventPhotos");
            GameObject container = LobbyUIChild(screen, "UI");
            GameObject background = LobbyUIChild(container, "Background");
            GameObject rainbow = LobbyUIChild(background, "Rainbow");

            List<GameObject> frames = new List<GameObject>();
            GameObject[] bubbles = new GameObject[k_eventPhotoFrames];
            for (int i = 0; i < k_eventPhotoFrames; ++i)
            {
                GameObject frame = LobbyUIChild(container, "Photo" + (i + 1));
                UIPhotoFrame photoFrame = frame.AddComponent<UIPhotoFrame>();
                LobbySetField(photoFrame, "m_image", LobbyUIChild(frame, "Image").AddComponent<RawImage>());
                frame.AddComponent<UIAnimationPosition>();
                frame.AddComponent<UIAnimationRotation>();
                frame.AddComponent<PhotoReporter>();
                frames.Add(frame);

                bubbles[i] = LobbyUIChild(container, "SpeechBubble" + (i + 1));
                bubbles[i].AddComponent<UIAnimationPosition>();
                LobbyLocalisedText(LobbyUIChild(bubbles[i], "Text"));
            }

            UIEventPhotos photos = screen.AddComponent<UIEventPhotos>();
            LobbySetField(photos, "m_background", background.GetComponent<RectTransform>());
            LobbySetField(photos, "m_rainbow", rainbow.GetComponent<RectTransform>());
            LobbySetField(photos, "m_speechBubbles", bubbles);

            foreach (GameObject frame in frames)
            {
                frame.AddComponent<UIButtonInteractionController>();
                frame.AddComponent<FAEventPhotoMono>();
            }
            GameObject backgroundButton = LobbyUIChild(container, "Background_Button");
            backgroundButton.AddComponent<UIButtonInteractionController>();
            backgroundButton.AddComponent<FAEventBackgroundTool>();
        }

        /// <summary>
        /// The event's post maker: the photo feed's, whose container also carries the tweens the
        /// post grows from its shot with (FSEventCreateImagePost.cs:88-110), and the action that
        /// goes on to the feed once the post is made: under 13 at once, at 13 and over by the
        /// share panel's "done", which carries it in place of the feed's own.
        /// </summary>
        private static GameObject BuildEventCreateImagePost(string in_path)
        {
            GameObject root = BuildSpookygramCreateImagePost(in_path);
            GameObject container = root.transform.Find("AspectRatioContainer").gameObject;
            container.AddComponent<UIAnimationPosition>();
            container.AddComponent<UIAnimationRotation>();
            container.AddComponent<UIAnimationScale>();
            GameObject done = container.transform.Find("SharePanel/Done_Button").gameObject;
            Object.DestroyImmediate(done.GetComponent<FASpookygramLaunchSpookygram>());
            LobbySetField(root.GetComponent<UISpookygramCreateImagePost>(), "m_eventLaunchSpookygram", done.AddComponent<FAEventLaunchSpookygram>());
            return root;
        }

        /// <summary>
        /// The gift box: its "UI" container, tapped anywhere to open.
        /// </summary>
        private static GameObject BuildEventGiftBox(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            LobbyUIChild(root, "UI");
            root.AddComponent<UIEventGiftBox>();
            return root;
        }

        /// <summary>
        /// The reward: UI with the place the reward's graphic goes, its two texts and the button
        /// that closes it.
        /// </summary>
        private static GameObject BuildEventReward(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            GameObject container = LobbyUIChild(root, "UI");
            UIEventReward reward = root.AddComponent<UIEventReward>();
            LobbySetField(reward, "m_itemContainer", LobbyUIChild(container, "Item").GetComponent<RectTransform>());
            LobbySetField(reward, "unlockText", LobbyLocalisedText(LobbyUIChild(container, "UnlockText")));
            LobbySetField(reward, "sceneText", LobbyLocalisedText(LobbyUIChild(container, "SceneText")));
            LobbyButton(container, "Close_Button", "close").AddComponent<FAPopState>();
            root.AddComponent<RewardReporter>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// The unlockable item's graphic (UIRewardGraphic.cs:50-51): the icon, then its colour.
        /// </summary>
        private static GameObject BuildUnlockableItem(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            foreach (string name in new[] { "Icon", "Colour" })
            {
                GameObject child = LobbyUIChild(root, name);
                child.AddComponent<Image>();
                child.AddComponent<LordeRix.UISpriteSetter>();
            }
            LobbyFillSerializedDefaults(root);
            return root;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints each background the photobooth changes to.
    /// </summary>
    public class BackgroundReporter : MonoBehaviour
    {
        private void Start()
        {
            PhotoboothBackground background = GetComponent<PhotoboothBackground>();
            background.OnBackgroundChanged += () => Debug.Log("Background: " + background.GetCurrentBackgroundSpriteName());
        }
    }

    /// <summary>
    /// Stands in for the screen: prints the reward's texts once they are set.
    /// </summary>
    public class RewardReporter : MonoBehaviour
    {
        private string m_shown = string.Empty;

        private void LateUpdate()
        {
            List<string> texts = new List<string>();
            foreach (TMPro.TextMeshProUGUI label in GetComponentsInChildren<TMPro.TextMeshProUGUI>())
            {
                texts.Add(label.text);
            }
            string shown = string.Join(" / ", texts).Trim(' ', '/');
            if (shown != m_shown && shown.Length > 0)
            {
                Debug.Log("Reward: " + shown);
            }
            m_shown = shown;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints each photo a frame is given.
    /// </summary>
    public class PhotoReporter : MonoBehaviour
    {
        private Texture m_shown;

        private void LateUpdate()
        {
            Texture photo = GetComponent<UIPhotoFrame>().Image.texture;
            if (photo != m_shown && photo != null)
            {
                Debug.Log(name + ": a " + photo.width + "x" + photo.height + " shot");
            }
            m_shown = photo;
        }
    }
}
