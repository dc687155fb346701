/*
 * Shows which animation each character plays by writing "name: animation" into a child text label,
 * claiming a free label named "AniText" the first time and reusing it later because the label is
 * renamed to the character.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LordeRix;

public class CharacterAnimationSettingsMono : MonoBehaviour
{
  public CharacterAnimationSettings Settings;

  CharacterAnimationService animationService;

  [SerializeField]
  GameObject animationOutputWindow;

  void Start()
  {
    animationService  = LordeRix.LocalDirector.GetInstance().GetService<CharacterAnimationService>();
  }

  public void AddAnimationOutput(string in_characterName, string in_animationName)
  {
    if (animationService == null)
      animationService = LordeRix.LocalDirector.GetInstance().GetService<CharacterAnimationService>();

    // With no output window assigned nothing is written; activating it first matters if the labels
    // sit under it, since parameterless GetComponentsInChildren skips inactive objects.
    if (animationOutputWindow)
      animationOutputWindow.SetActive(true);
    else
      return;

    TextMeshProUGUI[] textMeshComponents = GetComponentsInChildren<TextMeshProUGUI>();

    for (int i = 0; i < textMeshComponents.Length; ++i)
    {
      if (textMeshComponents[i].name == "AniText" || textMeshComponents[i].name == in_characterName)
      {
        textMeshComponents[i].name = in_characterName;
        textMeshComponents[i].text = in_characterName + ": " + in_animationName;
        break;
      }
    }
  }


}
