// Stand-in for the Google Play OBB downloader plugin (global namespace): expansion file lookup and download.
/// <summary>
/// The expansion (OBB) file downloader the boot screen asks for the main expansion file.
/// </summary>
public interface IGooglePlayObbDownloader
{
    string PublicKey { get; set; }

    string GetExpansionFilePath();

    string GetMainOBBPath();

    void FetchOBB();
}

/// <summary>
/// Hands out the downloader.
/// </summary>
public static class GooglePlayObbDownloadManager
{
    private static IGooglePlayObbDownloader s_instance;

    public static IGooglePlayObbDownloader GetGooglePlayObbDownloader()
    {
        if (s_instance == null)
        {
            s_instance = new GooglePlayObbDownloader();
        }
        return s_instance;
    }
}

/// <summary>
/// A downloader with no expansion storage and no Play Store behind it: it finds no expansion
/// folder and no main file, and FetchOBB fetches nothing. The download is licence-checked against
/// PublicKey, so nothing here passes it.
/// </summary>
public class GooglePlayObbDownloader : IGooglePlayObbDownloader
{
    public string PublicKey { get; set; }

    public string GetExpansionFilePath()
    {
        return null;
    }

    public string GetMainOBBPath()
    {
        return null;
    }

    public void FetchOBB()
    {
    }
}
