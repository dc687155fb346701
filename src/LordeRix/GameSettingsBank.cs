/*
 * Holds named setting values read once from a JSON asset and keyed by name, stored as objects
 * whose runtime types come from the JSON parser. GetInstance creates the single instance, sets
 * Generation to 0 and loads the settings, so Generation reads 1 after the first call. GetValue
 * casts the stored object to the requested type and returns that type's default when the name is
 * absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    public class GameSettingsBank
    {

        #region Definitions *************************************************

        public class GameSettingsInfo<T>
        {
            public string   Name;
            public T        Value = default(T);
        }

        #endregion
        #region Static Data and Functions ***********************************
        
        private const string k_initialFilePath = "Metadata/GameSettings";
        private const string k_persistentFilePath = "GameSettings";

        static GameSettingsBank s_instance;

        public static GameSettingsBank GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new GameSettingsBank();
                s_instance.Generation = 0;
                s_instance.LoadGameSettings();
            }
            return s_instance; 
        }

        #endregion
        #region Members *****************************************************

        public int Generation { get; private set; }

        public bool DoesSettingExist(string in_name)
        {
           return m_gameSettings.ContainsKey(in_name);
        }

        /// <summary>
        /// The cast is an unboxing or reference cast, so asking for a type other than the stored
        /// object's exact type throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(string name)
        {
            GameSettingsInfo<object> info = m_gameSettings.TryGetValue<string, GameSettingsInfo<object>>(name);
            if (info != null)
            {
                // The json utils will attempt to sort out the types, as long as only the JSON accesses it.
                // If you need to access it from c# make sure the types match up.
                return (T)info.Value;
            }
            return (T)default(T);
        }
 
        bool LoadGameSettings()
        {
            GameSettingsInfo<object>[] settings = JsonUtils.ParseJsonFileFromAsset<GameSettingsInfo<object>[]>(k_initialFilePath);
            for (int i = 0; i < settings.Length; i ++)
            {
                // Entries with no name are skipped.
                if (string.IsNullOrEmpty(settings[i].Name))
                {
                    continue;
                }
                // A repeated name keeps its first entry object and only overwrites that entry's
                // value, so the last value in the file wins.
                if (!m_gameSettings.ContainsKey(settings[i].Name))
                {
                    m_gameSettings.Add(settings[i].Name, settings[i]);
                }
                else
                {
                    GameSettingsInfo<object> info = m_gameSettings[settings[i].Name];
                    info.Value = settings[i].Value;
                }
            }
            // Generation counts completed loads.
            Generation++;
            return true;
        }

        Dictionary<string, GameSettingsInfo<object>> m_gameSettings = new Dictionary<string, GameSettingsInfo<object>>();

        #endregion
    }
}
