/// <summary>
/// Help panel using only the shared panel behaviour; its texts are localised labels in the scene.
/// </summary>
public class UILobbyHelp : UILobbyPanel
{
	private const string k_name = "UILobbyHelp";
}
