/*
 * Supplies a replacement atlas and key to a SpriteSetter while a ThemeBank theme is active; the
 * change callbacks and setter hookup do nothing.
 */
using UnityEngine;
using LordeRix;

public class ThemeSpriteSetterOverride : MonoBehaviour, SpriteSetter.IConditionalOverride
{
  public string m_theme;
  public string m_atlas;
  public string m_key;

  #region ConditionalOverride

  public string GetAtlas()
  {
    return m_atlas;
  }

  public string GetKey()
  {
    return m_key;
  }

  /// <summary>
  /// An empty atlas or key declines that override even during the theme, so either can be replaced
  /// alone.
  /// </summary>
  public bool ShouldOverrideAtlas()
  {
    return ThemeBank.GetInstance().IsThemeActive(m_theme) && !string.IsNullOrEmpty(m_atlas);
  }

  public bool ShouldOverrideKey()
  {
    return ThemeBank.GetInstance().IsThemeActive(m_theme) && !string.IsNullOrEmpty(m_key);
  }

  public void OnKeyChanged(string in_key)
  {
  }

  public void OnAtlasChanged(string in_atlas)
  {
  }

  public void SetSpriteSetter(SpriteSetter in_spriteSetter)
  {
  }

  #endregion
}
