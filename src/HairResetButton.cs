/*
 * Drives the look of a hair tool's reset button. It picks a per-character sprite in its selected
 * or unselected form and switches the button's attract animation on or off. Start resolves the
 * required sibling components and the game, then draws the initial state. The first Execute call
 * from the flow system subscribes SetResetImage to the tool service's UI-active event and forces
 * the active look. Event calls for other tools are ignored.
 */
using UnityEngine;
using LordeRix;

[RequireComponent(typeof(UIHairTool))]
[RequireComponent(typeof(UISpriteSetter))]
[RequireComponent(typeof(UIButtonAnimation))]
public class HairResetButton : MonoBehaviour,IFlowActionMono {

    UIHairTool m_hairTool;
    UISpriteSetter m_uiSpriteSetter;
    UIButtonAnimation m_uiButtonAnimation;

    ToolService m_toolService;
    Game m_game;

   

    // Use this for initialization
    void Start () {
        m_hairTool = GetComponent<UIHairTool>();
        m_uiSpriteSetter = GetComponent<UISpriteSetter>();
        m_uiButtonAnimation = GetComponent<UIButtonAnimation>();

        m_game = GlobalDirector.Service<GameService>().GetGame();

        // Start must run before Execute, since Execute reads m_hairTool.
        SetResetImage(m_hairTool.Tool, m_hairTool.IsActive, UISelectionType.AUTO);
    }

    /// <summary>
    /// Receives the event for every tool but acts only when in_type matches this button's tool;
    /// in_selectionType is not read. A character without its own case falls back to the frankie
    /// sprites.
    /// </summary>
    void SetResetImage(HairTool.Tool in_type, bool in_active,UISelectionType in_selectionType)
    {
        if (in_type != m_hairTool.Tool) return;

        
        Characters currentCharacter = m_game.ActiveCustomer;
        string spriteName=string.Empty;
        switch (currentCharacter) {
            case Characters.ARI:
                spriteName = in_active ? "ui_reset_ari_selected" : "ui_reset_ari_non";
                break;
            case Characters.CLAWDEEN:
                spriteName = in_active ? "ui_reset_claw_selected" : "ui_reset_claw_non";
                break;
            case Characters.CLEO:
                spriteName = in_active ? "ui_reset_cleo_selected" : "ui_reset_cleo_non";
                break;
            case Characters.DRACULAURA:
                spriteName = in_active ? "ui_reset_drac_selected" : "ui_reset_drac_non";
                break;
            case Characters.FRANKIE:
                spriteName = in_active ? "ui_reset_frankie_selected" : "ui_reset_frankie_non";
                break;
            case Characters.LAGOONA:
                spriteName = in_active ? "ui_reset_lagoona_selected" : "ui_reset_lagoona_non";
                break;
            case Characters.SILVI:
                spriteName = in_active ? "ui_reset_silvi_selected" : "ui_reset_silvi_non";
                break;
            case Characters.TWYLA:
                spriteName = in_active ? "ui_reset_twyla_selected" : "ui_reset_twyla_non";
                break;
            default:
                spriteName = in_active ? "ui_reset_frankie_selected" : "ui_reset_frankie_non";
                break;
        }

        // The sprite and the attract animation always change together, so the active look also
        // animates.
        m_uiSpriteSetter.SetSprite(spriteName);
        m_uiButtonAnimation.Attract = in_active;
    }

    /// <summary>
    /// The null check on m_toolService makes the subscription happen once only, so repeated
    /// executions do not add duplicate handlers. Always returns EXECUTED.
    /// </summary>
    public FlowActionResult Execute(FlowState in_state)
    {
        if (m_toolService == null)
        {
            m_toolService = LocalDirector.GetInstance().GetService<ToolService>();
            m_toolService.OnToolUIActiveChanged += SetResetImage;

            SetResetImage(m_hairTool.Tool, true, UISelectionType.MANUAL);
        }

        return FlowActionResult.EXECUTED;
    }
}
