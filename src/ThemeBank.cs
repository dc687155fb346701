/*
 * Keeps named promotional themes, each with one or more date windows, in a lazily built singleton
 * and answers whether a theme is active today. GetInstance creates the bank and registers the
 * built-in windows once; callers then query a theme by name or ask for any active one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ThemeBank
{
  private static ThemeBank s_instance;

  /// <summary>
  /// Keyed by theme name; repeated AddPromotion calls with one name append further windows, and the
  /// theme counts as active if any window is.
  /// </summary>
  private Dictionary<string, List<ThemeInfo>> m_promotions = new Dictionary<string, List<ThemeInfo>>();

  public static ThemeBank GetInstance()
  {
    if (s_instance == null)
    {
      s_instance = new ThemeBank();
      s_instance.CreatePromotions();
    }

    return s_instance;
  }

  public void AddPromotion(string in_name, DateTime in_start, DateTime in_end)
  {
    List<ThemeInfo> nameList;
    if (m_promotions.TryGetValue(in_name, out nameList) == false)
    {
      nameList = new List<ThemeInfo>();
      m_promotions.Add(in_name, nameList);
    }

    nameList.Add(new ThemeInfo(in_name, in_start, in_end));
  }

  public bool IsThemeActive(string in_name)
  {
    List<ThemeInfo> nameList;
    if (m_promotions.TryGetValue(in_name, out nameList))
    {
      for (int i = 0; i < nameList.Count; i++)
      {
        if (nameList[i].IsActive())
        {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Returns the first active theme met while enumerating the dictionary's value lists, or
  /// string.Empty and false when none is active.
  /// </summary>
  public bool TryGetPriorityActivePromotion(out string out_name)
  {
    Dictionary<string, List<ThemeInfo>>.ValueCollection values = m_promotions.Values;
    foreach (List<ThemeInfo> nameList in values)
    {
      for (int i = 0; i < nameList.Count; i++)
      {
        if (nameList[i].IsActive())
        {
          out_name = nameList[i].Name;
          return true;
        }
      }
    }

    out_name = string.Empty;
    return false;
  }
  
  public class ThemeInfo
  {
    public string Name;
    DateTime m_startDate;
    DateTime m_endDate;

    public ThemeInfo(string in_name, DateTime in_start, DateTime in_end)
    {
      Name = in_name;
      m_startDate = in_start;
      m_endDate = in_end;
    }

    public bool IsActive()
    {
      // The start day is included and the end day excluded, compared against today's date with no
      // time-of-day part.
      return DateTime.Today.CompareTo(m_startDate) >= 0 && DateTime.Today.CompareTo(m_endDate) < 0;
    }
  }

  //****Here to update/add active promotions
  protected virtual void CreatePromotions()
  {
    AddPromotion("xmas", DateTime.ParseExact("2018-12-10", "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTime.ParseExact("2019-01-10", "yyyy-MM-dd", CultureInfo.InvariantCulture));
  }
}
