/*
 * Owns every tutorial as a lazily built singleton: it merges saved and built-in definitions,
 * tracks which tutorials wait on dependencies and which are active, and picks the single visible
 * one. Messages are fanned out to each tutorial, which changes its own state and calls back into
 * the bank; the bank updates its lists, releases dependants, then alerts listeners. Tutorials can
 * only call back after Init hands each one a back-reference.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class TutorialBank
{
  public Tutorial VisibleTutorial { private set; get; }

  private const string k_initialTutorialFilePath = "Tutorial/Tutorials";
  private const string k_persistentTutorialFilePath = "Tutorials";

  private static TutorialBank s_instance;

  /* Temporary dictionary of our tutorials */
  private Dictionary<string, Tutorial> m_tutorials = new Dictionary<string, Tutorial>();

  /* Which entries need to be processing their trigger messages */
  private List<Tutorial> m_tutorialsReceivingMessages = new List<Tutorial>();

  /* Dependency hell */
  private List<Tutorial> m_tutorialsWithDependencies = new List<Tutorial>();

  /* Tutorials that are currently in the tutorial state and need rendered */
  private List<Tutorial> m_activeTutorials = new List<Tutorial>();

  /* Listeners */
  private List<Listener> m_listeners = new List<Listener>();

  public static TutorialBank GetInstance()
  {
    if (s_instance == null)
    {
      s_instance = new TutorialBank();

      // Saved tutorials load first so their state wins; the built-in file then adds only names not
      // yet present, and if no save existed the merged set is written out before Init sorts
      // tutorials into lists.
      bool loadedPersistentTutorials = s_instance.LoadPersistentTutorials();
      s_instance.LoadInitialTutorials();

      if (!loadedPersistentTutorials)
        s_instance.SavePersistentTutorials();

      s_instance.Init();
    }

    return s_instance;
  }

  /// <summary>
  /// Unnamed entries are skipped and a name already present keeps its existing entry, including an
  /// earlier duplicate in the same file. New entries start waiting on dependencies if they list
  /// any, otherwise waiting for a trigger; the result is always true.
  /// </summary>
  public bool LoadInitialTutorials()
  {
    Tutorial[] initialTutorials = LordeRix.JsonUtils.ParseJsonFileFromAsset<Tutorial[]>(k_initialTutorialFilePath);

    for (int i = 0; i < initialTutorials.Length; ++i)
    {
      if (string.IsNullOrEmpty(initialTutorials[i].Name))
        continue;

      if (!m_tutorials.ContainsKey(initialTutorials[i].Name))
      {
        initialTutorials[i].State = initialTutorials[i].Dependencies.Count > 0 ? Tutorial.TutorialState.WAITING_FOR_DEPENDENCIES : Tutorial.TutorialState.WAITING_FOR_TRIGGER;
        m_tutorials.Add(initialTutorials[i].Name, initialTutorials[i]);
      }
    }

    return true;
  }


  /// <summary>
  /// Returns whether a saved file existed; a duplicate name in it lets the later entry overwrite
  /// the earlier.
  /// </summary>
  public bool LoadPersistentTutorials()
  {
    // If we have a persistent file, these values will override the loaded in-game tutorials in site
    if (RuntimeFileUtils.DoesFileExist(k_persistentTutorialFilePath + ".json", RuntimeFileUtils.Location.PERSISTENT))
    {
      Tutorial[] persistentTutorials = LordeRix.JsonUtils.ParseJsonFileFromLocation<Tutorial[]>(k_persistentTutorialFilePath, RuntimeFileUtils.Location.PERSISTENT);

      for (int i = 0; i < persistentTutorials.Length; ++i)
      {
        DictionaryUtils.AddOrUpdate(m_tutorials, persistentTutorials[i].Name, persistentTutorials[i]);
      }

      return true;
    }

    return false;
  }

  public bool SavePersistentTutorials()
  {
    // Build the tutorial array
    Tutorial[] tutorials = new Tutorial[m_tutorials.Count];
    int entryIndex = 0;

    foreach (KeyValuePair<string, Tutorial> pair in m_tutorials)
    {
      tutorials[entryIndex++] = pair.Value;
    }

    RuntimeFileUtils.SaveDataToJsonFile(k_persistentTutorialFilePath, RuntimeFileUtils.Location.PERSISTENT, tutorials);
    return true;
  }

  public void AddListener(Listener listener)
  {
    m_listeners.Add(listener);
  }

  public void RemoveListener(Listener listener)
  {
    m_listeners.Remove(listener);
  }

  /// <summary>
  /// Clearing the lists first keeps a repeat call from adding duplicates. Only tutorials waiting on
  /// dependencies or already active are listed; the rest are reached through ProcessMessage. The
  /// dependency pass can start tutorials at once via OnDependenciesMet when they have no start
  /// triggers.
  /// </summary>
  private void Init()
  {
    m_tutorialsReceivingMessages.Clear();
    m_tutorialsWithDependencies.Clear();
    m_activeTutorials.Clear();

    foreach (KeyValuePair<string, Tutorial> pair in m_tutorials)
    {
      // Allow the tutorials to communicate with us when we're done
      pair.Value.SetTutorialBank(this);

      switch (pair.Value.State)
      {
        case Tutorial.TutorialState.WAITING_FOR_DEPENDENCIES:
          AddToTutorialsWithDependencies(pair.Value);
          break;
        case Tutorial.TutorialState.ACTIVE:
          AddToActiveTutorials(pair.Value);
          break;
      }
    }

    ProcessDependencies();
    UpdateActiveTutorialPriority();
  }

  private void AddToTutorialsWithDependencies(Tutorial in_tutorial)
  {
    m_tutorialsWithDependencies.Add(in_tutorial);
  }

  private void RemoveFromTutorialsWithDependencies(Tutorial in_tutorial)
  {
    m_tutorialsWithDependencies.Remove(in_tutorial);
  }

  /* Move out all entries out of the holding pattern that can be moved along */
  private void ProcessDependencies()
  {
    // Go backwards as we have elements removed
    for (int tutorialIndex = m_tutorialsWithDependencies.Count - 1; tutorialIndex >= 0; tutorialIndex--)
    {
      // Check the dependencies of every tutorial
      bool hasDependency = false;
      // A dependency name with no matching tutorial counts as unmet, so the dependant stays held;
      // if B depends on A, B is released only once A reaches COMPLETED.
      foreach (string dependencyName in m_tutorialsWithDependencies[tutorialIndex].Dependencies)
      {
        // Determine if this dependency is still in play, or complete
        Tutorial dependencyTutorial = DictionaryUtils.GetValueOrDefault(m_tutorials, dependencyName, null);
        if (dependencyTutorial == null || dependencyTutorial.State != Tutorial.TutorialState.COMPLETED)
        {
          hasDependency = true;
          break;
        }
      }

      // Remove a tutorial with no more dependencies from our list and let it know its free
      if (!hasDependency)
      {
        // OnDependenciesMet runs before the removal; if it starts the tutorial the bank only
        // touches the active list, so the index stays valid.
        m_tutorialsWithDependencies[tutorialIndex].OnDependenciesMet();
        m_tutorialsWithDependencies.RemoveAt(tutorialIndex);
      }
    }
  }

  private void AddToActiveTutorials(Tutorial in_tutorial)
  {
    m_activeTutorials.Add(in_tutorial);
    UpdateActiveTutorialPriority();
  }

  private void RemoveFromActiveTutorials(Tutorial in_tutorial)
  {
    m_activeTutorials.Remove(in_tutorial);
    UpdateActiveTutorialPriority();
  }

  private void UpdateActiveTutorialPriority()
  {
    // Starting at -1 means only priorities of 0 or more can win, and strict comparison keeps the
    // earliest of equals: priorities 2, 5, 5 choose the first 5. The old visible tutorial is
    // dismissed before the new one is presented, only when the choice changes.
    int highestPriority = -1;
    Tutorial highestPriorityTutorial = null;

    for (int i = 0; i < m_activeTutorials.Count; ++i)
    {
      if (m_activeTutorials[i].Priority > highestPriority)
      {
        highestPriorityTutorial = m_activeTutorials[i];
        highestPriority = highestPriorityTutorial.Priority;
      }
    }

    if (VisibleTutorial != highestPriorityTutorial)
    {
      if (VisibleTutorial != null)
      {
        VisibleTutorial.Dismiss();
      }

      VisibleTutorial = highestPriorityTutorial;

      if (VisibleTutorial != null)
      {
        VisibleTutorial.Present();
      }
    }
  }

  public void ProcessMessage(string in_message)
  {
    // Each tutorial decides whether the message matches its triggers; the callbacks change
    // tutorial states and the bank's lists, not this dictionary, so the enumeration is
    // undisturbed. A tutorial released mid-loop may or may not see the same message, depending on
    // enumeration order.
    foreach (KeyValuePair<string, Tutorial> pair in m_tutorials)
    {
      pair.Value.ProcessTutorialMessage(in_message);
    }
  }

  public void OnTutorialCancelled(Tutorial in_tutorial)
  {
    RemoveFromTutorialsWithDependencies(in_tutorial);

    // Alert listeners
    for (int i = 0; i < m_listeners.Count; ++i)
    {
      m_listeners[i].OnTutorialCancelled(in_tutorial);
    }
  }

  public void OnTutorialStarted(Tutorial in_tutorial)
  {
    // The active list and VisibleTutorial are updated before listeners run, so they see the new
    // state.
    AddToActiveTutorials(in_tutorial);

    // Alert listeners
    for (int i = 0; i < m_listeners.Count; ++i)
    {
      m_listeners[i].OnTutorialStarted(in_tutorial);
    }
  }

  public void OnTutorialCompleted(Tutorial in_tutorial)
  {
    // Tutorial sets COMPLETED before calling back, so the dependency pass here can release
    // dependants; a short-circuit completion was never in the active list, making the removal a
    // no-op.
    RemoveFromActiveTutorials(in_tutorial);
    ProcessDependencies();

    // Alert listeners
    for (int i = 0; i < m_listeners.Count; ++i)
    {
      m_listeners[i].OnTutorialCompleted(in_tutorial);
    }
  }

  public void OnTutorialAbandoned(Tutorial in_tutorial)
  {
    RemoveFromActiveTutorials(in_tutorial);

    // Alert listeners
    for (int i = 0; i < m_listeners.Count; ++i)
    {
      m_listeners[i].OnTutorialAbandoned(in_tutorial);
    }
  }

  public void OnTutorialPostponed(Tutorial in_tutorial)
  {
    RemoveFromActiveTutorials(in_tutorial);

    // Alert listeners
    for (int i = 0; i < m_listeners.Count; ++i)
    {
      m_listeners[i].OnTutorialPostponed(in_tutorial);
    }
  }

  public Tutorial.TutorialState GetTutorialState(string in_name)
  {
    Tutorial result = DictionaryUtils.GetValueOrDefault(m_tutorials, in_name, null);

    if (result != null)
    {
      return result.State;
    }

    // COUNT doubles as the result for a name with no tutorial.
    return Tutorial.TutorialState.COUNT;
  }

  public interface Listener
  {
    void OnTutorialStarted(Tutorial tutorial);
    void OnTutorialCancelled(Tutorial tutorial);
    void OnTutorialPostponed(Tutorial tutorial);
    void OnTutorialCompleted(Tutorial tutorial);
    void OnTutorialAbandoned(Tutorial tutorial);
  }

}
