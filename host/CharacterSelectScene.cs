using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The character choice scene "CharacterSelect": the camera the carousel is dragged and tapped
    /// through, the canvas with the choice screen, the character models the screen copies onto
    /// the carousel, and the scene's director. Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Half the width and the height, in a model's own units, of the blank card that stands
        /// in for a character model's mesh: the part a tap hits. The model stands on its origin;
        /// at the carousel's centre scale (0.5) the card is one carousel slot (3 units) wide.
        /// </summary>
        private const float k_characterCardHalfWidth = 3f;
        private const float k_characterCardHeight = 16f;

        /// <summary>
        /// Built as LobbyScene builds the lobby: every root inactive until filled in, then switched
        /// on; the director last.
        /// </summary>
        private static void BuildCharacterSelect()
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();

            // Camera.main: the carousel maps drags to world x and taps to rays through it. It looks
            // down +z at the carousel's plane (z = 0).
            GameObject mainCamera = LobbyRoot(roots, "Main Camera");
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            mainCamera.AddComponent<Camera>();

            GameObject uiCamera = LobbyRoot(roots, "ForegroundUICamera");
            Camera foregroundCamera = uiCamera.AddComponent<Camera>();

            // The character models the screen copies (UICharacterSelect.m_characterPrefabs, one
            // per Characters value, in enum order); the holder stays inactive, so the originals
            // stay out of the scene's searches.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Mesh card = CharacterSelectCard();
            GameObject[] characterPrefabs = new GameObject[(int)Characters.COUNT];
            for (int i = 0; i < characterPrefabs.Length; ++i)
            {
                characterPrefabs[i] = CharacterSelectModel(prefabs, (Characters)i, card);
            }

            // The screens, under the canvas the tutorial bubble also attaches to.
            GameObject canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(canvas, foregroundCamera);
            BuildCharacterSelectScreen(canvas, characterPrefabs);

            LobbyOpenRoots(roots);

            new GameObject("CharacterSelectDirector").AddComponent<CharacterSelectDirector>();
        }

        /// <summary>
        /// UICharacterSelect: its first child is the container (Awake takes child 0), holding the
        /// name of the character in the centre.
        /// </summary>
        private static void BuildCharacterSelectScreen(GameObject in_canvas, GameObject[] in_characterPrefabs)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UICharacterSelect");
            GameObject container = LobbyUIChild(screen, "UI");
            TextMeshProUGUI nameText = LobbyUIChild(container, "NameText").AddComponent<TextMeshProUGUI>();

            UICharacterSelect select = screen.AddComponent<UICharacterSelect>();
            LobbySetField(select, "m_characterPrefabs", in_characterPrefabs);
            LobbySetField(select, "m_nameText", nameText);
        }

        /// <summary>
        /// A character model: its renderer, the collider a tap hits, and the "Lock" badge the
        /// screen shows while the character is locked.
        /// </summary>
        private static GameObject CharacterSelectModel(GameObject in_holder, Characters in_character, Mesh in_card)
        {
            GameObject model = Child(in_holder, "CharacterSelect_" + CharacterUtils.CharacterToName(in_character));
            model.AddComponent<MeshRenderer>();
            model.AddComponent<MeshCollider>().sharedMesh = in_card;
            Child(model, "Lock");
            return model;
        }

        /// <summary>
        /// The blank card: an upright quad facing the camera, standing on the model's origin.
        /// </summary>
        private static Mesh CharacterSelectCard()
        {
            Mesh card = new Mesh();
            card.name = "CharacterSelectCard";
            card.vertices = new[]
            {
                new Vector3(-k_characterCardHalfWidth, 0f, 0f),
                new Vector3(-k_characterCardHalfWidth, k_characterCardHeight, 0f),
                new Vector3(k_characterCardHalfWidth, k_characterCardHeight, 0f),
                new Vector3(k_characterCardHalfWidth, 0f, 0f),
            };
            card.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            return card;
        }
    }
}
