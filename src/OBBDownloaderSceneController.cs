/*
 * Gates entry into the Main scene on Android until external-storage permission is granted and the
 * main expansion file is present; other platforms load Main at once. Awake sets up the downloader
 * and the Java bridges, picks localized text and a font from the device locale, and then either
 * shows a permission prompt or calls TryFetchOBB. After the button calls OnAuthorisePressed,
 * Update polls for the permission each frame. Once TryFetchOBB sets the OBB state, Update polls
 * the expansion and main file paths and loads Main when both exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class OBBDownloaderSceneController : MonoBehaviour
{
    private AndroidJavaClass m_unityActivityClass = null;
    private AndroidJavaObject m_unityActivityObject = null;
    private AndroidJavaClass m_pluginActivityClass = null;
    private IGooglePlayObbDownloader m_downloader = null;

    [SerializeField]
    private Text m_text = null;
    [SerializeField]
    private GameObject m_authoriseButton = null;
    [SerializeField]
    private GameObject m_downloadingWheel = null;
    [SerializeField]
    private Font m_generalFont = null;
    [SerializeField]
    private Font m_russianFont = null;

    /// <summary>
    /// Localized messages keyed by language key. Every lookup falls back to the English entry when
    /// the current language has none.
    /// </summary>
    private static Dictionary<string, string> k_noPermissionText = new Dictionary<string, string>
    {
        { "English", "We need access to external storage to save your photos and to download more cool stuff" },
        { "French", "Il nous faut un accès à un stockage extérieur pour télécharger des trucs sympas" },
        { "German", "Wir brauchen Zugriff auf den externen Speicher, um weitere coole Sachen herunterladen zu können" },
        { "Italian", "Dobbiamo accedere alla memoria esterna per scaricare altre cose interessanti" },
        { "Spanish", "Necesitamos acceder al almacenamiento externo para descargar más cosas chulas" },
        { "Portuguese", "Precisamos de ter acesso a armazenamento externo para transferir mais itens giros" },
        { "BrPortuguese", "Precisamos de acesso a armazenamento externo para baixar mais coisas legais" },
        { "Russian", "Требуется доступ к внешнему хранилищу для загрузки разных классных штуковин." }
    };

    private static Dictionary<string, string> k_authButtonText = new Dictionary<string, string>
    {
        { "English", "Allow Access" },
        { "French", "Autoriser l'accès" },
        { "German", "Zugriff erlauben" },
        { "Italian", "Consenti accesso" },
        { "Spanish", "Dar acceso" },
        { "Portuguese", "Permitir Acesso" },
        { "BrPortuguese", "Permitir acesso" },
        { "Russian", "Разрешить доступ" }
    };

    private static Dictionary<string, string> k_downloadingText = new Dictionary<string, string>
    {
        { "English", "Downloading more clawesome items from Google Play Store" },
        { "French", "Téléchargement d'objets qui déchirent sur le Google Play Store" },
        { "German", "Weitere krallenstarke Hilfsmittel vom Google Play Store herunterladen" },
        { "Italian", "Download di altri oggetti zampastici da Google Play" },
        { "Spanish", "Descargando más objetos espeluznosos de Google Play Store" },
        { "Portuguese", "A transferir mais itens sustaculares da Google Play Store" },
        { "BrPortuguese", "Baixando mais itens uivacionais da loja Google Play" },
        { "Russian", "Загружаем больше монстрических предметов из Google Play Маркета..." }
    };

    private string m_currentLanaguage;

    private enum State
    {
        NONE,
        PERMISSION,
        OBB
    };

    /// <summary>
    /// The state tells Update what to poll. NONE polls nothing, PERMISSION polls the storage
    /// permission, and OBB polls the expansion file paths.
    /// </summary>
    private State m_state = State.NONE;

    private void Awake()
    {
        // On other platforms the Android members stay null and Update returns early, so none of
        // them is touched.
        if (Application.platform != RuntimePlatform.Android)
        {
            SceneManager.LoadScene("Main");
        }
        else
        {
            m_downloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();
            m_downloader.PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
            m_unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_unityActivityObject = m_unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
            m_pluginActivityClass = new AndroidJavaClass("com.elvetra.unityandroidspookplugins.MainActivity");

            string language = PreciseLocale.GetLanguage();
            string region = PreciseLocale.GetRegion();
            m_currentLanaguage = LocalisationLanguages.BuildLanguageKey(language, region);

            // Russian text uses its own font, and every other language uses the general font, for
            // both the message and the button label.
            if (m_currentLanaguage == "Russian")
            {
                m_text.font = m_russianFont;
                m_authoriseButton.GetComponentInChildren<Text>().font = m_russianFont;
            }
            else
            {
                m_text.font = m_generalFont;
                m_authoriseButton.GetComponentInChildren<Text>().font = m_generalFont;
            }

            m_text.text = string.Empty;
            m_authoriseButton.SetActive(false);
            m_downloadingWheel.SetActive(false);

            // The permission check goes through a static method on the plugin activity class,
            // which takes the current Unity activity.
            if (!m_pluginActivityClass.CallStatic<bool>("hasExternalStoragePermission", m_unityActivityObject))
            {
                m_text.text = LordeRix.DictionaryUtils.GetValueOrDefault(k_noPermissionText, m_currentLanaguage, k_noPermissionText["English"]);
                m_authoriseButton.SetActive(true);
                m_authoriseButton.GetComponentInChildren<Text>().text = LordeRix.DictionaryUtils.GetValueOrDefault(k_authButtonText, m_currentLanaguage, k_authButtonText["English"]);
            }
            else
            {
                TryFetchOBB();
            }
        }
    }


    /// <summary>
    /// Only starts the permission request. The result is read by polling in Update, because nothing
    /// calls back here.
    /// </summary>
    public void OnAuthorisePressed()
    {
        m_pluginActivityClass.CallStatic("tryRequestExternalStoragePermission", m_unityActivityObject);
        m_state = State.PERMISSION;
    }

    private void Update()
    {
        if (Application.platform != RuntimePlatform.Android) return;
        
        if (m_state == State.PERMISSION)
        {
            // When the permission is granted, TryFetchOBB switches the state to OBB, so it runs
            // only once from here.
            if (m_pluginActivityClass.CallStatic<bool>("hasExternalStoragePermission", m_unityActivityObject))
            {
                TryFetchOBB();
            }
        }
        else if (m_state == State.OBB)
        {
            // Main is loaded only when both the expansion path and the main file path are
            // non-null.
            var path = m_downloader.GetExpansionFilePath();
            if (path != null)
            {
                var mainPath = m_downloader.GetMainOBBPath();
                if (mainPath != null)
                {
                    SceneManager.LoadScene("Main");
                }
            }
        }
    }

    private void TryFetchOBB()
    {
        // Without a downloader, the expansion check is skipped and Main is loaded directly.
        if (m_downloader == null)
        {
            SceneManager.LoadScene("Main");
        }
        else
        {
            m_authoriseButton.SetActive(false);
            m_downloadingWheel.SetActive(true);
            // The state is set before the paths are checked, so Update keeps polling even if the
            // expansion path is null now. In that case the wheel shows and the text is not
            // replaced.
            m_state = State.OBB;
            
            var path = m_downloader.GetExpansionFilePath();
            if (path != null)
            {
                m_text.text = LordeRix.DictionaryUtils.GetValueOrDefault(k_downloadingText, m_currentLanaguage, k_downloadingText["English"]);
                var mainPath = m_downloader.GetMainOBBPath();
                // A download starts only when the main file is missing, and Update then waits for
                // it to appear.
                if (mainPath == null)
                {
                    m_downloader.FetchOBB();
                }
                else
                {
                    SceneManager.LoadScene("Main");
                }
            }
        }
    }
}
