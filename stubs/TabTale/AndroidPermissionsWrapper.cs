// Stand-in for the TabTale publishing SDK (PSDK): the Android runtime permissions singleton that AndroidPermissionsWrapperDelegate reports to.
/// <summary>
/// Receives the Java side's permission answers (through the delegate, by reflection on the private
/// OnRequestPermissionsResult) and keeps the last one.
/// </summary>
public class AndroidPermissionsWrapper
{
    private static AndroidPermissionsWrapper s_instance;

    private string m_lastResult;

    public static AndroidPermissionsWrapper Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new AndroidPermissionsWrapper();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Not part of the SDK (tests): the last answer received, null before any.
    /// </summary>
    public string LastResult
    {
        get { return m_lastResult; }
    }

    private void OnRequestPermissionsResult(string in_message)
    {
        m_lastResult = in_message;
    }
}
