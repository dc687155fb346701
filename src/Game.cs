/*
 * Holds the game's save-state: one customer per character, each with one activity entry per
 * activity type, plus whether a customer is being served and how many have been served. Game.Data,
 * Customer.Data and Activity.Data convert this state to string-keyed, string-valued forms for
 * JSON, and the constructors parse the names back with Enum.Parse. The served count indexes
 * CustomerRequestMetaData both to pick the next customer and to give that customer an ordered
 * request list. Customer.UpdateProgress walks that list to find the first unfinished activity and
 * opens the event activity once every request is done. Separate runtime and persistent stores hold
 * flags, ints and floats, and only the persistent ones go into Game.Data.
 */
using System;
using System.Collections.Generic;
using LordeRix;

public class Game
{
    #region Enumerations **************************************************
    public enum CustomerState
    {
        UNINTRODUCED,
        ACTIVE,
        COMPLETE,
        COUNT
    }

    public enum ActivityState
    {
        UNAVAILABLE,
        AVAILABLE,
        COMPLETED,
        COUNT
    }

    public enum GameState
    {
        VACANT,
        CUSTOMER,
        COUNT
    }

    public enum ActivityType
    {
        SALON,
        MAKEUP,
        NAILS,
        DRESSUP,
        SELFIE,
        EVENT,
        /// <summary>
        /// COUNT is not a real type: loops over (int)ActivityType.COUNT visit every value before
        /// it, and Customer.UpdateProgress uses COUNT to mean that nothing is requested.
        /// </summary>
        COUNT
    }
    #endregion
    #region Definitions ****************************************************

    public class Activity
    {
        public class Data
        {
            public string   Type;
            public string   State;

            public Data() { }
            public Data(Activity in_activity)
            {
                Type = in_activity.Type.ToString();
                State = in_activity.State.ToString();
            }
        }

        private const string k_lockPrefix = "Activity_";

        public Activity()
        {
        }

        public Activity(ActivityType in_type, ActivityState in_state)
        {
            Type = in_type;
            State = in_state;
        }

        public Activity(Data in_data)
        {
            Type = (ActivityType)Enum.Parse(typeof(ActivityType), in_data.Type);
            State = (ActivityState)Enum.Parse(typeof(ActivityState), in_data.State);
        }

        public ActivityType Type { get; private set;  }
        public ActivityState State { get; private set; }

        public void SetState(ActivityState in_state)
        {
            State = in_state;
        }

        public bool IsAvailable()
        {
            // COMPLETED also counts as available, so only UNAVAILABLE returns false.
            return State == ActivityState.AVAILABLE || State == ActivityState.COMPLETED;
        }

        public bool IsValidated()
        {
            return State == ActivityState.COMPLETED;
        }

        /// <summary>
        /// Moves AVAILABLE to COMPLETED and returns true; an UNAVAILABLE or already COMPLETED
        /// activity is left unchanged and returns false, so repeated calls report success only
        /// once.
        /// </summary>
        public bool Validate()
        {
            if (State == ActivityState.AVAILABLE)
            {
                SetState(ActivityState.COMPLETED);
                return true;
            }
            return false;
        }

        public string GetLockName()
        {
            return GetActivityLockName(Type);
        }

        public static string GetActivityLockName(ActivityType in_type)
        {
            // Example: ActivityType.MAKEUP gives "Activity_makeup"; Game.IsActivityLocked looks up
            // this same name in LockBank.
            return k_lockPrefix + (in_type.ToString().ToLower());
        }
    }

    public class Customer
    {
        #region Data

        public class Data
        {
            public string   Character;
            public string   State;

            public Dictionary<string, Activity.Data> Activities;

            public string RequestedActivity;

            public Data() { }
            /// <summary>
            /// Activity keys are stored as enum names, and RequestedActivity as its name, which is
            /// "COUNT" when no activity is requested.
            /// </summary>
            public Data(Customer in_customer)
            {
                Character = in_customer.Char.ToString();
                State = in_customer.State.ToString();

                Activities = new Dictionary<string, Activity.Data>();
                foreach (var activity in in_customer.Activities)
                {
                    Activities.Add(activity.Key.ToString(), new Activity.Data(activity.Value));
                }

                RequestedActivity = in_customer.RequestedActivity.ToString();
            }
        }

        #endregion
        #region Members

        public Customer()
        {
            Activities = new Dictionary<ActivityType, Activity>();
        }

        /// <summary>
        /// Activity types absent from the save are not filled in here; Game.OnLoaded later calls
        /// OnLoaded on each customer to add them. Only an ACTIVE customer loads its character at
        /// once.
        /// </summary>
        public Customer(Data in_data)
        {
            Char = (Characters)Enum.Parse(typeof(Characters), in_data.Character);
            State = (CustomerState)Enum.Parse(typeof(CustomerState), in_data.State);

            Activities = new Dictionary<ActivityType, Activity>();
            RequestedActivity = (ActivityType)Enum.Parse(typeof(ActivityType), in_data.RequestedActivity);
            foreach (KeyValuePair<string, Game.Activity.Data> dataActivity in in_data.Activities)
            {
                ActivityType type = (ActivityType)Enum.Parse(typeof(ActivityType), dataActivity.Key);
                Game.Activity activity = new Game.Activity(dataActivity.Value);
                Activities.Add(type, activity);
            }
            if (State == CustomerState.ACTIVE)
            {
                LoadCharacter();
            }
        }

        /// <summary>
        /// A new customer starts UNINTRODUCED with every activity created through OnLoaded;
        /// RequestedActivity keeps the enum default, SALON, until UpdateProgress runs.
        /// </summary>
        public Customer(Characters in_character)
        {
            Activities = new Dictionary<ActivityType, Activity>();
            Char = in_character;
            State = CustomerState.UNINTRODUCED;
            OnLoaded();
        }

        public Characters     Char { get; private set; }
        public CustomerState  State { get; private set; }

        public Dictionary<ActivityType, Activity> Activities { get; private set; }

        public ActivityType RequestedActivity { get; private set; }

        public void OnLoaded()
        {
            CreateUninitializedActivities();
        }

        public void LoadCharacter()
        {
            if (m_character == null)
            {
                m_character = Character.LoadCustomerCharacter(Char);
            }
        }

        /// <summary>
        /// Only the reference is dropped; the next GetCharacter call loads the character again.
        /// </summary>
        public void UnloadCharacter()
        {
            if (m_character != null)
            {
                m_character = null;
            }
        }
        public void SetRequests(CustomerRequestMetaData.RequestInfo in_requests)
        {
            m_requests = in_requests;
        }

        /// <summary>
        /// Sets the requested activity to the first request whose activity is not yet COMPLETED.
        /// Example: requests [SALON, NAILS] with SALON completed give NAILS; with both completed
        /// they give EVENT, and EVENT then moves from UNAVAILABLE to AVAILABLE. With no request
        /// list, or once EVENT is completed, the result is COUNT.
        /// </summary>
        public void UpdateProgress()
        {
            if (m_requests == null || GetActivity(ActivityType.EVENT).IsValidated())
            {
                RequestedActivity = ActivityType.COUNT;
                return;
            }

            int i = 0;
            // GetActivity returns null for a type with no entry, so this loop relies on
            // CreateUninitializedActivities having added every type.
            while (i < m_requests.Activities.Length && GetActivity(m_requests.Activities[i]).IsValidated())
            {
                i++;
            }
            RequestedActivity = (i < m_requests.Activities.Length) ? m_requests.Activities[i] : Game.ActivityType.EVENT;
            if (RequestedActivity == Game.ActivityType.EVENT)
            {
                Activity eventActivity = Activities[ActivityType.EVENT];
                if (eventActivity.State == ActivityState.UNAVAILABLE)
                {
                    eventActivity.SetState(ActivityState.AVAILABLE);
                }
            }
        }

        /// <summary>
        /// This method and the two lookups below read m_requests directly, so SetRequests must have
        /// been given a request list first.
        /// </summary>
        public int GetTotalNumRequests()
        {
            return m_requests.Activities.Length;
        }


        public bool IsRequestedActivity(ActivityType activity)
        {
            return Array.IndexOf(m_requests.Activities,activity) >= 0;
        }

        /// <summary>
        /// Returns the activity's position in the request list, or -1 when it is not requested.
        /// </summary>
        public int GetRequestedActivityIndex(ActivityType activity)
        {
            return Array.IndexOf(m_requests.Activities, activity);
        }
        public int GetNumActivitiesValidated()
        {
            int validatedActivities = 0;
            // Counts completed activities across every type, EVENT included, not only the
            // requested ones.
            for (int i = 0; i < (int)ActivityType.COUNT; ++i)
            {
                if (GetActivity((ActivityType)i).IsValidated())
                {
                    validatedActivities++;
                }
            }
            return validatedActivities;
        }
        public void ResetActivities()
        {
            Activities.Clear();
            CreateUninitializedActivities();
        }

        /// <summary>
        /// Sets every activity back to its initial state (EVENT UNAVAILABLE, all others AVAILABLE),
        /// drops the character and marks the customer COMPLETE; m_requests is kept.
        /// </summary>
        public void Reset()
        {
            ResetActivities();
            m_character = null;
            SetState(CustomerState.COMPLETE);
        }

        private void CreateUninitializedActivities()
        {
            for (int i = 0; i < (int)ActivityType.COUNT; ++i)
            {
                ActivityType type = (ActivityType)i;
                if (!Activities.ContainsKey(type))
                {
                    // EVENT starts UNAVAILABLE, so it opens only through UpdateProgress once all
                    // requests are validated; every other type starts AVAILABLE. Entries that
                    // already exist are kept, so loaded state is not overwritten.
                    Activities.Add(type, new Activity(type, (type == ActivityType.EVENT) ? ActivityState.UNAVAILABLE : ActivityState.AVAILABLE));
                }
            }
        }

        private List<Activity> GetActivitiesWithState(ActivityState in_state)
        {
            List<Activity> activities = new List<Activity>();
            foreach (var activity in Activities)
            {
                if (activity.Value.State == in_state)
                {
                    activities.Add(activity.Value);
                }
            }
            return activities;
        }

        public Activity GetActivity(ActivityType in_type)
        {
            if (Activities.ContainsKey(in_type))
            {
                return Activities[in_type];
            }
            return null;
        }

        /// <summary>
        /// Entering ACTIVE loads the character if it is not loaded yet; other states leave the
        /// character as it is.
        /// </summary>
        public void SetState(CustomerState in_state)
        {
            State = in_state;
            if (State == CustomerState.ACTIVE)
            {
                LoadCharacter();
            }
        }

        public Character GetCharacter()
        {
            if (m_character == null)
            {
                LoadCharacter();
            }
            return m_character;
        }

        CustomerRequestMetaData.RequestInfo m_requests;
        Character       m_character;


        #endregion
    }

    public class Data
    {
        public string State;

        public Dictionary<string, Customer.Data> Customers;

        public int     CustomersServed;
        public string  ActiveCustomer;

        public Dictionary<string, bool> PersistentFlags;
        public Dictionary<string, int> PersistentInts;
        public Dictionary<string, float> PersistentFloats;

        public Data() { }
        /// <summary>
        /// The persistent dictionaries are assigned by reference, so this snapshot shares them with
        /// the game rather than holding copies.
        /// </summary>
        public Data(Game in_game)
        {
            State = in_game.State.ToString();

            Customers = new Dictionary<string, Customer.Data>();
            foreach (var customer in in_game.Customers)
            {
                Customers.Add(customer.Key.ToString(), new Customer.Data(customer.Value));
            }
            ActiveCustomer = in_game.ActiveCustomer.ToString();
            CustomersServed = in_game.CustomersServed;
            PersistentFlags = in_game.m_persistentFlags;
            PersistentInts = in_game.m_persistentInts;
            PersistentFloats = in_game.m_persistentFloats;
        }
    }
    #endregion
    #region Class Definition ***********************************************

    public Game()
    {
        ActiveCustomer = Characters.NONE;
        Customers = new System.Collections.Generic.Dictionary<Characters, Customer>();
    }

    /// <summary>
    /// Runtime stores start empty; only the persistent ones come from the save. OnLoaded must run
    /// afterwards to add missing customers and to attach requests, as GameService.LoadGame does.
    /// </summary>
    public Game(Data in_data)
    {
        State = (GameState)Enum.Parse(typeof(GameState), in_data.State);

        Customers = new System.Collections.Generic.Dictionary<Characters, Customer>();

        CustomersServed = in_data.CustomersServed;

        foreach (KeyValuePair<string, Customer.Data> dataCustomer in in_data.Customers)
        {
            Characters type = (Characters)Enum.Parse(typeof(Characters), dataCustomer.Key);
            Customer customer = new Customer(dataCustomer.Value);
            Customers.Add(type, customer);
        }

        ActiveCustomer = (Characters)Enum.Parse(typeof(Characters), in_data.ActiveCustomer);

        m_persistentFlags = in_data.PersistentFlags;
        m_persistentInts = in_data.PersistentInts;
        m_persistentFloats = in_data.PersistentFloats;
    }

    public GameState    State { get; private set; }

    public System.Collections.Generic.Dictionary<Characters, Customer> Customers {get; private set;}

    public int CustomersServed { get; private set; }

    /// <summary>
    /// Character selection is offered only after at least one customer has been served.
    /// </summary>
    public bool CharacterSelectAllowed { get { return CustomersServed > 0; } }
    public Characters ActiveCustomer { get; private set; }

    public void Initialise()
    {
        OnLoaded();
    }

    // Called whenever the game is loaded.
    public void OnLoaded()
    {
        // Gives each saved customer its missing activities, adds a customer for every character
        // absent from the save, and re-attaches the served customer's request list, because
        // m_requests is not part of the saved data. The requested activity itself is not
        // recomputed here.
        foreach (var kvp in Customers)
        {
            kvp.Value.OnLoaded();
        }

        CreateUninitializedCustomers();
        if (State == GameState.CUSTOMER)
        {
            GetActiveCustomer().SetRequests(CustomerRequestMetaData.GetInstance().GetRequestInfo(CustomersServed));
        }
    }

    public bool UpdateProgress()
    {
        if (State == GameState.CUSTOMER)
        {
            GetActiveCustomer().UpdateProgress();
        }

        // Rewritten on every call: true while no customer is being served, false otherwise. The
        // method itself returns false in every case.
        SetRuntimeFlag("LobbyFirstEntry", State == GameState.VACANT);

        return false;
    }

    public bool IsActivityLocked(ActivityType in_type)
    {
        return LockBank.GetInstance().IsLocked(Game.Activity.GetActivityLockName(in_type));
    }

    private void CreateUninitializedCustomers()
    {
        for (int i = 0; i < (int)Characters.COUNT; ++i)
        {
            Characters character = (Characters)i;
            if (!Customers.ContainsKey(character))
            {
                Customers.Add(character, new Customer(character));
            }
        }
    }

    /// <summary>
    /// The served count picks both the character and its request list, which keeps the two in step.
    /// GetCharacter loads the character for SetCustomerNumber, and the requests are set and
    /// progress is updated before the customer turns ACTIVE.
    /// </summary>
    public bool ActivateNextCustomer()
    {
        ActiveCustomer = CustomerRequestMetaData.GetInstance().GetCustomer(CustomersServed);
        Customer activeCustomer = GetActiveCustomer();
        activeCustomer.GetCharacter().SetCustomerNumber(CustomersServed);
        activeCustomer.SetRequests(CustomerRequestMetaData.GetInstance().GetRequestInfo(CustomersServed));
        activeCustomer.UpdateProgress();
        activeCustomer.SetState(CustomerState.ACTIVE);
        State = GameState.CUSTOMER;
        return true;
    }

    /// <summary>
    /// Same steps as ActivateNextCustomer, but with a chosen character and with SetState before
    /// UpdateProgress; the request list still comes from the served count, not from the character.
    /// </summary>
    public bool ActivateCustomer(Characters character)
    {
        /*
         * DEBUG DON"T use this if you want the tutorial to work properly!!
         */

        ActiveCustomer = character;
        Customer activeCustomer = GetActiveCustomer();
        activeCustomer.GetCharacter().SetCustomerNumber(CustomersServed);
        activeCustomer.SetRequests(CustomerRequestMetaData.GetInstance().GetRequestInfo(CustomersServed));
        activeCustomer.SetState(CustomerState.ACTIVE);
        activeCustomer.UpdateProgress();
        State = GameState.CUSTOMER;
        return true;
    }

    public Customer GetActiveCustomer()
    {
        // The Dictionary indexer throws KeyNotFoundException when ActiveCustomer has no entry.
        return Customers[ActiveCustomer];
    }

    public Characters GetNextCustomerType()
    {
        return CustomerRequestMetaData.GetInstance().GetCustomer(CustomersServed);
    }

    public int GetNumArchivedCharacters()
    {
        // Caps the count at 9, the number of archive slots that CompleteCustomer cycles through.
        return UnityEngine.Mathf.Min(GetPersistentInt("ArchiveIndex"), 9);
    }

    public bool CompleteCustomer()
    {
        // customer is now complete
        GetActiveCustomer().UnloadCharacter();

        int archiveIndex = GetPersistentInt("ArchiveIndex");
        // Slots wrap every nine customers, so archive index 10 writes "Archive1" (10 % 9).
        // GetCharacter reloads the character that was unloaded just above, so the archived
        // character is the freshly loaded one.
        Character.ArchiveCharacter("Archive" + (archiveIndex % 9), GetActiveCustomer().GetCharacter());
        SetPersistentInt("ArchiveIndex", ++archiveIndex);

        // The character is deleted and the customer reset only after archiving, because archiving
        // reads the character.
        Character.DeleteCharacter(GetActiveCustomer().Char);
        GetActiveCustomer().Reset();
        ActiveCustomer = Characters.NONE;
        // Raising the served count moves the next ActivateNextCustomer to the next entry of both
        // the customer list and the request list.
        CustomersServed++;

        State = GameState.VACANT;

        SetRuntimeFlag("RuntimeLaterEntry", false);
        ClearActivityRewards();
        return true;
    }

    public void ClearActivityRewards()
    {
        // Event rewards get true as the second argument and every other category gets false; each
        // category's score goes back to its start without saving, and one save follows the loop.
        for ( int i = 0; i < (int)ActivityType.COUNT; i ++)
        {
            Game.ActivityType type = (Game.ActivityType)i;
            RewardBank.GetInstance().ClearValidationForCategory(ActivityTypeUtils.ToRewardCategoryName(type), type == ActivityType.EVENT);
            RewardBank.GetInstance().ResetScoreForCategory(ActivityTypeUtils.ToRewardCategoryName(type), RewardBank.ResetType.TO_START, false);
        }
        RewardBank.GetInstance().SavePersistentRewards(); // only save once
    }
    private List<Customer> GetCustomersWithState(CustomerState in_state)
    {
        List<Customer> customers = new List<Customer>();
        foreach (var customer in Customers)
        {
            if (customer.Value.State == in_state)
            {
                customers.Add(customer.Value);
            }
        }
        return customers;
    }

    #endregion
    #region Game flags and Values *******************************************

    /// <summary>
    /// A missing key reads as false; every getter below applies the same rule with its own default
    /// (0 for ints, 0f for floats).
    /// </summary>
    public bool GetRuntimeFlag(string in_key)
    {
        bool retValue = false;
        m_runtimeFlags.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetRuntimeFlag(string in_key, bool in_value = true)
    {
        // Setters overwrite any earlier value stored under the same key.
        m_runtimeFlags.AddOrUpdate<string, bool>(in_key, in_value);
    }

    public int GetRuntimeInt(string in_key)
    {
        int retValue = 0;
        m_runtimeInts.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetRuntimeInt(string in_key, int in_value)
    {
        m_runtimeInts.AddOrUpdate<string, int>(in_key, in_value);
    }

    public float GetRuntimeFloat(string in_key)
    {
        float retValue = 0f;
        m_runtimeFloats.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetRuntimeFloat(string in_key, float in_value)
    {
        m_runtimeFloats.AddOrUpdate<string, float>(in_key, in_value);
    }

    public bool GetPersistentFlag(string in_key)
    {
        bool retValue = false;
        m_persistentFlags.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetPersistentFlag(string in_key, bool in_value = true)
    {
        m_persistentFlags.AddOrUpdate<string, bool>(in_key, in_value);
    }

    public int GetPersistentInt(string in_key)
    {
        int retValue = 0;
        m_persistentInts.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetPersistentInt(string in_key, int in_value)
    {
        m_persistentInts.AddOrUpdate<string, int>(in_key, in_value);
    }

    public float GetPersistentFloat(string in_key)
    {
        float retValue = 0f;
        m_persistentFloats.TryGetValue(in_key, out retValue);
        return retValue;
    }

    public void SetPersistentFloat(string in_key, float in_value)
    {
        m_persistentFloats.AddOrUpdate<string, float>(in_key, in_value);
    }

    /// <summary>
    /// The persistent stores go into Game.Data and so into the save; the runtime stores below are
    /// never saved and start empty on each run.
    /// </summary>
    Dictionary<string, bool> m_persistentFlags = new Dictionary<string, bool>();
    Dictionary<string, int> m_persistentInts = new Dictionary<string, int>();
    Dictionary<string, float> m_persistentFloats = new Dictionary<string, float>();

    Dictionary<string, bool> m_runtimeFlags = new Dictionary<string, bool>();
    Dictionary<string, int> m_runtimeInts = new Dictionary<string, int>();
    Dictionary<string, float> m_runtimeFloats = new Dictionary<string, float>();

    #endregion
    #region Misc *******************************************************

    public const int k_numActivitiesCompleteToUnlockEvent = 1;

    #endregion
}
