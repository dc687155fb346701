/*
 * Boot scene director. It locks 60 fps, keeps only the SPLASH static state and initializes the
 * scene's curtain if one exists. It then wires the FlowService with that curtain, the back
 * intercept and the listeners, and pushes the splash state.
 */
using LordeRix;
using UnityEngine;
using Application = UnityEngine.Application;

public class MainDirector: LocalDirector
{
    public MainDirector()
    {
    }
    
    protected override string GetDirectorName()
    {
        return "MainDirector";
    }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<VideoService>();
    }
    
    protected sealed override void StartOnState()
    {
        // lock frame rate.
        Application.targetFrameRate = 60;

        FlowStateSet.ClearStaticStates();
        FlowStateSet.AddStaticState(FlowStateType.SPLASH, new FSSplash());

        // Clean the base state.
        UICurtain curtainUI = FindObjectOfType<UICurtain>();
        // The curtain is initialized only when found, but it is passed to SetCurtainUI even when
        // null.
        if (curtainUI != null)
        {
            curtainUI.Initialize(null);
        }

        FlowService flowService = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();

        flowService.SetCurtainUI(curtainUI);

        // Register the PSDK back command intercept with the FlowService.
        flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());
            
        // Register for tutorial scene listener.
        flowService.AddListener(new TutorialFlowServiceListener());
        flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        // The splash state is pushed last, after the curtain and listeners are registered.
        flowService.PushState(FlowStateSet.GetStaticState(FlowStateType.SPLASH));
    }
    
    protected override void UpdateOnState()
    {

    }
}
