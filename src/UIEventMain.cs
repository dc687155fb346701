/*
 * Main event screen. On initialization it collects the Vector2 UI animations under its "UI"
 * container, and it starts all of them on presenting. It reports PRESENT_COMPLETE only once none
 * is still tweening. Entering the active state clears the event photo textures before the base
 * logic runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using LordeRix;

public class UIEventMain : UIBase
{
    private const string k_name = "UIEventMain";

    private UIAnimationBase<Vector2>[] m_uiAnimations;

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;

        // The list is taken once, and by default it includes only active objects, so animations
        // enabled later are left out.
        m_uiAnimations = m_UIContainer.GetComponentsInChildren<UIAnimationBase<Vector2>>();
    }

    public override void StartPresentingState()
    {
        base.StartPresentingState();

        for (int i = 0; i < m_uiAnimations.Length; ++i)
        {
            m_uiAnimations[i].ShowUI(true);
        }
    }

    public override void StartActiveState()
    {
        LocalDirector.GetInstance().GetService<EventPhotoService>().CleanTextures();
        base.StartActiveState();
    }

    public override void UpdatePresentingState()
    {
        for (int i = 0; i < m_uiAnimations.Length; ++i)
        {
            if (m_uiAnimations[i].IsTweening())
            {
                // Any animation still tweening delays completion until a later update.
                return;
            }
        }

        m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
    }
}
