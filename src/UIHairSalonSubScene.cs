/*
 * Base for hair salon sub-scenes. At initialization it collects the child hair tools, picks an
 * unlocked default tool and runs the subclass's category setup. Presenting advances once the
 * parallax stops scrolling, and the presented state selects the default tool through ToolService.
 * Deactivating remembers the active tool as the next default, and dismissing fires action 6.
 */
using UnityEngine;
using LordeRix;

public abstract class UIHairSalonSubScene : UIBase
{
    [SerializeField]
    protected UIHairTool DefaultHairTool;

    protected UIHairTool[] hairTools;

    protected virtual void DoCategorySetup()
    {

    }

    public virtual void DoCategoryRefresh()
    {

    }

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject;

        hairTools = GetComponentsInChildren<UIHairTool>();

        // set default hair tool to be first one that is unlocked
        int i = 0;
        // The default must be assigned before this runs. While the default is locked, it steps
        // through the tools in child order; for example, if tools[0] is locked and tools[1] is
        // unlocked, it stops at tools[1]. If every tool is locked, it ends on the last tool.
        while (DefaultHairTool.GetComponentInChildren<UIButtonStatus>().Lock != UIButtonStatus.LockType.NONE && i < hairTools.Length)
        {
            DefaultHairTool = hairTools[i++];
        }

        // A null default makes StartPresentedState skip tool selection.
        if (DefaultHairTool.GetComponentInChildren<UIButtonStatus>().Lock != UIButtonStatus.LockType.NONE)
            DefaultHairTool = null;

        DoCategorySetup();

    }

    public override void UpdateInitializationState()
    {
        m_UIContainer.SetActive(true);

        m_fsm.ExecuteAction(0);
    }

    public override void StartDeactivatedState()
    {
        base.StartDeactivatedState();

        // find active hair tool
        for (int i = 0; i < hairTools.Length; ++i)
        {
            // If no tool is active, the previous default is kept.
            if (hairTools[i].IsActive)
            {
                DefaultHairTool = hairTools[i];
                break;
            }
        }
    }

    public override void UpdateDismissingState()
    {
        m_fsm.ExecuteAction(6);
    }

    public override void StartPresentedState()
    {
        if (DefaultHairTool == null)
            return;

        LocalDirector localDirector = LocalDirector.GetInstance();
        if (localDirector != null)
        {
            if (localDirector.IsReady())
            {
                ToolService service = localDirector.GetService<ToolService>();

                if (service != null)
                {
                    service.SetTool(DefaultHairTool.Tool, UISelectionType.AUTO);
                }
            }
        }
    }

    public override void UpdatePresentingState()
    {
        LocalDirector localDirector = LocalDirector.GetInstance();
        if (localDirector != null)
        {
            if (localDirector.IsReady())
            {
                ParallaxService service = localDirector.GetService<ParallaxService>();

                // The ParallaxService is expected to exist once the director is ready; action 2
                // fires only when scrolling has stopped.
                if (!service.IsScrolling())
                {
                    m_fsm.ExecuteAction(2);
                }
            }
        }
    }
}
