/// <summary>
/// A lobby panel that adds no behaviour to UILobbyPanel.
/// </summary>
public class UILobbyMoreApps : UILobbyPanel
{
	private const string k_name = "UILobbyMoreApps";
}
