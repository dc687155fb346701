/*
 * Allows instantiation only while ThemeBank reports the named Theme active.
 */
using UnityEngine;

public class ThemeInstantiator : ConditionalPrefabInstantiatorMono
{
  public string Theme;

  public override bool InstantiatorCondition()
  {
    return ThemeBank.GetInstance().IsThemeActive(Theme);
  }
}
