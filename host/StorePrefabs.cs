using System.Collections.Generic;
using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The store's prefab: the pack store (FSStore). No art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Pack slots in the store's row: one for each pack the store can list (the full pack,
        /// the three character packs, the spring and halloween packs, no ads).
        /// </summary>
        private const int k_storeItemSlots = 7;

        /// <summary>
        /// UIStore: under "UI", the loading panel with its text and wheel, the close and restore
        /// buttons, and the scroll view whose content row holds the pack items.
        /// </summary>
        private static GameObject BuildStore(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            GameObject container = LobbyUIChild(root, "UI");

            GameObject scrollView = LobbyUIChild(container, "ScrollView");
            GameObject viewport = LobbyUIChild(scrollView, "Viewport");
            GameObject content = LobbyUIChild(viewport, "Content");
            GameObject[] items = new GameObject[k_storeItemSlots];
            for (int i = 0; i < items.Length; ++i)
            {
                items[i] = LobbyUIChild(content, "StoreItem" + i);
                items[i].AddComponent<LayoutElement>();
            }

            GameObject close = LobbyUIChild(container, "Close_Button");
            GameObject restore = LobbyUIChild(container, "Restore_Button");
            GameObject loadingPanel = LobbyUIChild(container, "LoadingPanel");
            GameObject loadingText = LobbyUIChild(loadingPanel, "LoadingText");
            GameObject loadingWheel = LobbyUIChild(loadingPanel, "LoadingWheel");

            UIStore store = root.AddComponent<UIStore>();

            ScrollRect scrollRect = scrollView.AddComponent<ScrollRect>();
            scrollRect.viewport = viewport.GetComponent<RectTransform>();
            scrollRect.content = content.GetComponent<RectTransform>();
            content.AddComponent<HorizontalLayoutGroup>();
            IUIStoreItemMono[] itemViews = new IUIStoreItemMono[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                itemViews[i] = StoreItem(items[i]);
            }

            close.AddComponent<UIButtonInteractionController>();
            close.AddComponent<FAPopState>();
            LobbyButtonController(restore, "restorePurchases");

            LobbySetField(store, "m_loadingPanelGroup", loadingPanel.AddComponent<CanvasGroup>());
            LobbySetField(store, "m_loadingWheel", loadingWheel.transform);
            LobbySetField(store, "m_loadingText", LobbyLocalisedText(loadingText));
            LobbySetField(store, "m_closeButton", close.GetComponent<Button>());
            LobbySetField(store, "m_allItems", itemViews);
            LobbySetField(store, "m_restoreItem", restore.AddComponent<CanvasGroup>());
            LobbySetField(store, "m_scrollRect", scrollView.GetComponent<RectTransform>());
            root.AddComponent<TextReporter>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// UIStoreItemMono: its name, price and description, its image, and the button that sends
        /// the pack's product id.
        /// </summary>
        private static IUIStoreItemMono StoreItem(GameObject in_item)
        {
            GameObject name = LobbyUIChild(in_item, "Name");
            GameObject price = LobbyUIChild(in_item, "Price");
            GameObject description = LobbyUIChild(in_item, "Description");
            GameObject image = LobbyUIChild(in_item, "Image");
            GameObject button = LobbyUIChild(in_item, "Buy_Button");

            UIStoreItemMono item = in_item.AddComponent<UIStoreItemMono>();
            image.AddComponent<Image>();
            UIButtonInteractionController controller = LobbyButtonController(button, string.Empty);
            LobbySetField(item, "m_name", name.AddComponent<TextMeshProUGUI>());
            LobbySetField(item, "m_price", price.AddComponent<Text>());
            LobbySetField(item, "m_description", description.AddComponent<TextMeshProUGUI>());
            LobbySetField(item, "m_image", image.AddComponent<UISpriteSetter>());
            LobbySetField(item, "m_genericMessage", button.GetComponent<FAGenericMessage>());
            LobbySetField(item, "m_button", controller);
            return item;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints the texts a prefab or a scene's screen shows, each time
    /// they change; a screen whose flow state has not yet taken it shows nothing.
    /// </summary>
    public class TextReporter : MonoBehaviour
    {
        private string m_lastText = string.Empty;

        private void LateUpdate()
        {
            UIBase screen = GetComponent<UIBase>();
            if (screen != null && screen.GetFSMState() == FlowStateFSM.State.COUNT)
            {
                return;
            }

            List<string> texts = new List<string>();
            foreach (TMP_Text label in GetComponentsInChildren<TMP_Text>())
            {
                string text = label.text;
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
            }

            string shown = string.Join(" | ", texts);
            if (shown != m_lastText)
            {
                m_lastText = shown;
                if (shown.Length > 0)
                {
                    Debug.Log(name.Replace("(Clone)", string.Empty) + ": " + shown);
                }
            }
        }
    }
}
