/*
 * Creates the game at startup by loading the persisted save or, when that fails, by starting a
 * fresh Game and saving it at once, and reports itself ready once a game exists. SaveGame writes
 * the game's data and then the persistent state of the lock, reward and tutorial banks. The
 * service also keeps total play time in whole minutes in PlayerPrefs, adding the minutes since the
 * last resume or save to the stored total.
 */
using UnityEngine;
using LordeRix;
using Time = UnityEngine.Time;

public class GameService : Service
{
    #region Service *****************************************************

    public override void OnCompleteInitialisation()
    {
        LoadTotalPlayTime();
        if (!LoadGame())
        {
            // Start a new game
            m_game = new Game();
            m_game.Initialise();
            SaveGame();
        }
    }

    public override bool IsServiceReady()
    {
        return m_game != null;
    }

    #endregion
    #region Members ***************************************************

    public Game GetGame()
    {
        return m_game;
    }

    #endregion
    #region Class Definition ******************************************

    public override void OnApplicationResume()
    {
        LoadTotalPlayTime();
        m_lastSuspendTime = Time.realtimeSinceStartup;
    }

    public override void OnApplicationPause()
    {
        SaveTotalPlayTime();
    }

    public int GetTotalPlayTimeMins()
    {
        // Example: a stored total of 30 minutes plus 150 seconds since m_lastSuspendTime gives 30
        // + 2 = 32; partial minutes are floored away.
        int currentSessionPlayTimeMins = Mathf.FloorToInt((Time.realtimeSinceStartup - m_lastSuspendTime) / 60);
        return m_lastRecordedTotalPlayTimeMins + currentSessionPlayTimeMins;
    }

    private void SaveTotalPlayTime()
    {
        m_lastRecordedTotalPlayTimeMins = GetTotalPlayTimeMins();
        PlayerPrefs.SetInt("TotalPlayTimeMins", m_lastRecordedTotalPlayTimeMins);
        PlayerPrefs.Save();
        // Moving the start point to now after saving stops the same minutes from being added
        // twice.
        m_lastSuspendTime = Time.realtimeSinceStartup;
    }

    private void LoadTotalPlayTime()
    {
        m_lastRecordedTotalPlayTimeMins = 0;
        if (PlayerPrefs.HasKey("TotalPlayTimeMins"))
        {
            m_lastRecordedTotalPlayTimeMins = PlayerPrefs.GetInt("TotalPlayTimeMins");
        }
    }

    private bool LoadGame()
    {
        if (RuntimeFileUtils.DoesFileExist("Game.json", RuntimeFileUtils.Location.PERSISTENT))
        {
            Game.Data gameData = JsonUtils.ParseJsonFileFromLocation<Game.Data>(k_gameFile, RuntimeFileUtils.Location.PERSISTENT);
            // A null parse result is treated as having no save, so the caller starts a new game in
            // its place.
            if (gameData == null)
            {
                return false;
            }
            m_game = new Game(gameData);
            if (m_game != null)
            {
                // Fills in customers and activities absent from the save and re-attaches the
                // active customer's requests.
                m_game.OnLoaded();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public bool SaveGame()
    {
        RuntimeFileUtils.SaveDataToJsonFile<Game.Data>(k_gameFile, RuntimeFileUtils.Location.PERSISTENT, new Game.Data(m_game), false, false);
        LockBank.GetInstance().SavePersistentLocks();
        RewardBank.GetInstance().SavePersistentRewards();
        TutorialBank.GetInstance().SavePersistentTutorials();
        return true;
    }

    const string k_gameFile = "Game";

    Game m_game;
    int m_lastRecordedTotalPlayTimeMins;
    float m_lastSuspendTime;

    #endregion
}
