using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial
{
  /// <summary>
  /// Stored as its integer index in StateIndex, so reordering these values changes the meaning of
  /// saved progress.
  /// </summary>
  public enum TutorialState
  {
    WAITING_FOR_DEPENDENCIES,   // Tutorial is being held back by a dependency
    WAITING_FOR_TRIGGER,        // Tutorial is waiting for a user trigger to start
    ACTIVE,                     // Tutorial has started and is prompting the user
    COMPLETED,                  // Tutorial has ended with a successful completition
    ABANDONED,                  // Tutorial has ended without a successful completition and won't be attempted again
    CANCELLED,                  // Tutorial has ended before it reached completition and will be attempted again

    COUNT
  }

  public class Triggers
  {
    /* Triggers */
    public List<string> Full;      /* if any of these entries exactly match */
    public List<string> Prefix;    /* if any of these entries are at the beginning of */
    public List<string> Suffix;    /* if any of these entries are at the end of */

    /// <summary>
    /// A null list is skipped, and a match against any one rule is enough.
    /// </summary>
    public bool Contains(string in_string)
    {
      if (Full != null && Full.Contains(in_string))
        return true;

      if (Prefix != null)
      {
        for (int i = 0; i < Prefix.Count; ++i)
        {
          if (in_string.StartsWith(Prefix[i]))
            return true;
        }
      }

      if (Suffix != null)
      {
        for (int i = 0; i < Suffix.Count; ++i)
        {
          if (in_string.EndsWith(Suffix[i]))
            return true;
        }
      }

      return false;
    }
  }

  public string Name;
  public int StateIndex;                                // backing variable for the state accessor

  /* Bank-only */
  public int Priority;                                  // Determines if one tutorial takes priority over another if they're both active

  public HashSet<string> Dependencies = new HashSet<string>();      // Tutorials that are not in a COMPLETED state and will prevent this Entry from proceeding
  public Dictionary<string, string> Presentation = new Dictionary<string, string>();      // For future possible use in case we want to add a description of what to show

  /* Persistance */
  public bool HasPreviouslyStarted = false;             // Is used to allow a game specific way of displaying a tutorial for the first time as opposed to subsequent times.

  public Triggers CancelTriggers;
  public Triggers ShortCircuitCompleteTriggers;         // Triggers we're using to short circuit our completion so that a tutorial can be completed without ever really starting
  public Triggers StartTriggers;                        // Triggers we're using to start the tutorial
  public Triggers CompleteTriggers;                     // Triggers we're using to complete the tutorial
  public Triggers AbandonTriggers;                      // Triggers we're using to fail out the tutorial
  public Triggers PostponeTriggers;                     // Triggers we're using to postpone the tutorial

  private TutorialBank m_tutorialBank;

  public TutorialState State
  {
    get
    {
      return (TutorialState)StateIndex;
    }
    set
    {
      StateIndex = (int)value;
    }
  }

  public void SetTutorialBank(TutorialBank in_bank)
  {
    m_tutorialBank = in_bank;
  }

  /// <summary>
  /// Only WAITING_FOR_TRIGGER and ACTIVE react. In each, the checks run in order and at most one
  /// transition happens per message.
  /// </summary>
  public void ProcessTutorialMessage(string in_message)
  {
    switch (State)
    {
      case TutorialState.WAITING_FOR_TRIGGER:
        if (StartTriggers != null && StartTriggers.Contains(in_message))
        {
          Start();
        }
        else if (CancelTriggers != null && CancelTriggers.Contains(in_message))
        {
          Cancel();
        }
        else if (ShortCircuitCompleteTriggers != null && ShortCircuitCompleteTriggers.Contains(in_message))
        {
          ShortCircuitComplete();
        }
        break;
      case TutorialState.ACTIVE:
        if (CompleteTriggers != null && CompleteTriggers.Contains(in_message))
        {
          Complete();
        }
        else if (PostponeTriggers != null && PostponeTriggers.Contains(in_message))
        {
          Postpone();
        }
        else if (AbandonTriggers != null && AbandonTriggers.Contains(in_message))
        {
          Abandon();
        }
        break;
    }
  }

  /// <summary>
  /// Without start triggers the tutorial starts at once, since nothing would ever start it
  /// otherwise.
  /// </summary>
  public void OnDependenciesMet()
  {
    if (State == TutorialState.WAITING_FOR_DEPENDENCIES)
    {
      State = TutorialState.WAITING_FOR_TRIGGER;
    }

    if (StartTriggers == null)
    {
      Start();
    }
  }

  /// <summary>
  /// The bank is told before HasPreviouslyStarted is set, so listeners see false on the first
  /// start. Every transition needs SetTutorialBank to have been called first.
  /// </summary>
  private bool Start()
  {
    State = TutorialState.ACTIVE;
    m_tutorialBank.OnTutorialStarted(this);
    HasPreviouslyStarted = true;
    return true;
  }

  private bool Cancel()
  {
    State = TutorialState.CANCELLED;
    m_tutorialBank.OnTutorialCancelled(this);
    return true;
  }

  /// <summary>
  /// Reaches COMPLETED straight from waiting, without entering the active list or setting
  /// HasPreviouslyStarted.
  /// </summary>
  private bool ShortCircuitComplete()
  {
    State = TutorialState.COMPLETED;
    m_tutorialBank.OnTutorialCompleted(this);
    return true;
  }

  /// <summary>
  /// State is set before notifying the bank because the bank's dependency pass reads it to release
  /// dependants.
  /// </summary>
  private bool Complete()
  {
    State = TutorialState.COMPLETED;
    m_tutorialBank.OnTutorialCompleted(this);
    return true;
  }

  private bool Abandon()
  {
    State = TutorialState.ABANDONED;
    m_tutorialBank.OnTutorialAbandoned(this);
    return true;
  }

  /// <summary>
  /// Returns to waiting so the start triggers can begin it again.
  /// </summary>
  private bool Postpone()
  {
    State = TutorialState.WAITING_FOR_TRIGGER;
    m_tutorialBank.OnTutorialPostponed(this);
    return true;
  }

  public void Present()
  {

  }

  public void Dismiss()
  {

  }

}
