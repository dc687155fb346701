using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LordeRix;


public class EventRewardMetadata
{
    private const string k_initialBankFilePath = "Metadata/EventRewards";
    private const string k_persistentBankFilePath = "EventRewards"; // as events are time sensitive we need to make sure we always go back to the original data

    public enum EventRewardType
    {
        GENERIC,
        COLORBOTTLE,
        BROWS,
        LIPS,
        MAKEUP,
        CLOTHING,
        NAILS_POLISH,
        SELFIE
    }

    public class EventRewardInfo : IUIGraphicProvider
    {
        public string Name;
        public string MasterTextID = "TEXT_ITEM_REWARD";
        public EventRewardType Type;
        public string TypeVarient; // nail color var.
        public string ImageAtlas;
        public string ImageKey;
        public string SceneTextID;

        public EventRewardInfo() { }
        public EventRewardInfo( string in_name, string in_masterTextID, string in_type, string in_typeVarient, string in_imageAtlas, string in_imageKey, string in_sceneTextID)
        {
            Name = in_name;
            MasterTextID = in_masterTextID;
            TypeVarient = in_typeVarient;
            ImageAtlas = in_imageAtlas;
            ImageKey = in_imageKey;
            SceneTextID = in_sceneTextID;
            
            // Type is not required to be valid as lots of items will have generic type.
            if (Enum.IsDefined(typeof(EventRewardType), in_type))
            {
                Type = (EventRewardType)Enum.Parse(typeof(EventRewardType), in_type);
            }
            else
            {
                Type = EventRewardType.GENERIC;
            }
        }

        public bool invalidItem { get; private set; } // used by the validator

        public RectTransform CreateGraphic(RectTransform in_container)
        {
            // Reset on each call, so the flag only reflects the most recent CreateGraphic.
            invalidItem = false;
            switch (Type)
            {
                case EventRewardType.MAKEUP:
                    // The dictionary indexer is used here, so any null check only covers a stored
                    // null value; a name that is missing from the bank depends on how that
                    // collection handles a missing key.
                    MakeUpData makeup = MakeUpBank.GetInstance().MakeUp[Name];
                    if (makeup == null)
                    {
                        invalidItem = true;
                        return null; // the asset might have be removed if that is the case still want to continue thou with a default icon
                    }
                    UIRewardGraphic upSwatchGraphic = new UIRewardGraphic(makeup.IconKey, "MakeUpIcons");
                    return upSwatchGraphic.CreateGraphic(in_container);
                case EventRewardType.BROWS:
                    return GetColouredMakeupGraphic("Eyebrows").CreateGraphic(in_container);
                case EventRewardType.LIPS:
                    if (MakeUpBank.GetInstance().MakeUp.ContainsKey(Name))
                    { // pre-built lipstick so display it as it
                        makeup = MakeUpBank.GetInstance().MakeUp[Name];
                        upSwatchGraphic = new UIRewardGraphic(makeup.IconKey, "MakeUpIcons");
                        return upSwatchGraphic.CreateGraphic(in_container);
                    }
                    return GetColouredMakeupGraphic("Lipstick").CreateGraphic(in_container);
                case EventRewardType.COLORBOTTLE:
                    return UIColorBottle.CreateGraphic(in_container, ColourGradientBank.GetInstance().GetGradient(TypeVarient));
                case EventRewardType.CLOTHING:
                    OutfitData outfit = OutfitBank.GetInstance().Outfits[Name];
                    if (outfit == null)
                    {
                        invalidItem = true;
                        return null; // the asset might have be removed if that is the case still want to continue thou with a default icon
                    }
                    UIRewardGraphic clothingGraphic = new UIRewardGraphic(outfit.IconKey, "ClothingIcons");
                    return clothingGraphic.CreateGraphic(in_container);
                case EventRewardType.NAILS_POLISH:
                    // nail polish is build up  from 2 elements (Mask graphic + colored base)
                    UIRewardGraphic graphic = new UIRewardGraphic("Tool_Nail_Polish","GUINails", true);
                    graphic.SetColorGradient("Tool_Nail_Polish_Colour", "GUINails", ColourGradientBank.GetInstance().GetGradient(string.IsNullOrEmpty(TypeVarient) ? Name : TypeVarient));
                    return graphic.CreateGraphic(in_container);
                case EventRewardType.GENERIC:
                    // A GENERIC reward needs both an atlas and a key. Without them it still shows
                    // a placeholder icon but is flagged invalid.
                    if (ImageAtlas != null && ImageKey != null)
                    { 
                        graphic = new UIRewardGraphic(ImageKey, ImageAtlas);
                    }
                    else
                    {
                        graphic = new UIRewardGraphic("Icon_Quit", "GUIGeneric");
                        invalidItem = true; 
                    }
                    return graphic.CreateGraphic(in_container);
                default:
                    invalidItem = true;
                    return null;
            }
        }

        private UIRewardGraphic GetColouredMakeupGraphic(string in_colorMenuPairingName)
        {
            // Finds the mask and colour icon keys by UI element name. The gradient comes from
            // TypeVarient, so one mask can be shown in many colours.
            foreach (UIMakeUp.ColourMenuPairing currPair in UIMakeUp.k_colourMenuPairings)
            {
                if (currPair.m_uiElementName == in_colorMenuPairingName)
                {
                    // build the icon up out of 2 parts the base mask and the coloring based on the type variant
                    UIRewardGraphic graphic = new UIRewardGraphic(currPair.m_iconKey, "MakeUpIcons");
                    ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(TypeVarient);
                    if (gradient == null)
                    {
                        invalidItem = true; // we want to still create so we can get the mask mark as bad
                    }
                    graphic.SetColorGradient(currPair.m_colourIconKey, "MakeUpIcons", gradient);

                    return graphic;
                }
            }
            invalidItem = true;
            // if we didn't find the key just mark it for removal but don't remove it
            // we still want to display something because we don't want someone's reward chance to be erased.
            return new UIRewardGraphic("Icon_Quit", "GUIGeneric");
        }
    }

    /// <summary>
    /// Rewards unlock in array order, so the first reward still locked is the next one to give.
    /// This returns null once every reward is unlocked.
    /// </summary>
    public EventRewardInfo GetNextEventReward()
    {
        for (int i = 0; i < m_rewards.Length; i ++)
        {
            if (LockBank.GetInstance().IsLocked(m_rewards[i].Name))
            {
                return m_rewards[i];
            }
        }
        return null; //all unlocked
    }

    public int GetTotalNumberOfRewardsGiven()
    {
        int numberUnlocked = 0;
        for (int i = 0; i < m_rewards.Length; i++)
        {
            if (!LockBank.GetInstance().IsLocked(m_rewards[i].Name))
            {
                numberUnlocked++;
            }
        }
        return numberUnlocked;
    }

    public EventRewardMetadata()
    {
    }

    static EventRewardMetadata s_instance;

    public static EventRewardMetadata GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new EventRewardMetadata();
            s_instance.LoadBank();
            // Locks must exist before the first IsLocked query, so they are created right after
            // the bank is loaded.
            s_instance.CreateLocks();
        }
        return s_instance;
    }

    public bool LoadBank()
    {
        m_rewards = JsonUtils.ParseJsonFileFromAsset<EventRewardMetadata.EventRewardInfo[]>(k_initialBankFilePath);
        return true;
    }

    public void CreateLocks()
    {
        for (int i = 0; i < m_rewards.Length; i ++)
        {
            CreateLock(m_rewards[i]);
        }
    }

    EventRewardInfo[] m_rewards = new EventRewardInfo[0];


    #region Validate 

    /// <summary>
    /// Builds every reward graphic once and counts the invalid ones.
    /// </summary>
    private void ValidateJSON()
    {
        // The errors count is only kept in this local. Each created graphic is destroyed right
        // after; a null return from CreateGraphic is skipped by the Destroy loop.
        int errors = 0;
        RectTransform rt = GameObject.Find("DynamicCanvas").GetComponent<RectTransform>();
        List<RectTransform> rewards = new List<RectTransform>();
        for (int i = 0; i < m_rewards.Length; i++)
        {
            rewards.Add(m_rewards[i].CreateGraphic(rt));
            if (m_rewards[i].invalidItem)
            {
                errors++;
            }
        }
        foreach(RectTransform currItem in rewards)
        {
            if (currItem != null)
            {
                GameObject.Destroy(currItem.gameObject);
            }
        }
        rewards.Clear();
    }

    #endregion

    private void CreateLock(EventRewardMetadata.EventRewardInfo info)
    {
        LockBank lockBank = LockBank.GetInstance();
        // The arguments are positional; their order must match AddOrUpdateLock's signature.
        lockBank.AddOrUpdateLock
        (
            info.Name,
            true,
            info.ImageAtlas,
            true,
            info.ImageKey,
            true,
            0, // unitID not used for events
            true,   // Is must change set to true will render the event gift gold
            null,   // Require all
            true,
            false,
            false,
            true,   // Is event lock
            true,   // Save it
            201811081 // If we don't have one, it means that we load from persistent memory instead, so
                    // Update this number if you need to override that behaviour
        );
    }

}
