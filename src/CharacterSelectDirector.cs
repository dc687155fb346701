using UnityEngine;
using LordeRix;

/// <summary>
/// Character choice scene; registers no activity validation and pushes FSCharacterSelect straight
/// away.
/// </summary>
public class CharacterSelectDirector : LocalDirector
{
    protected override string GetDirectorName() { return "CharacterSelectDirector"; }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
        m_serviceProvider.RegisterService<TutorialService>();
    }

    protected override void StartOnState()
    {
        // Clear out any left over states in the FlowStateSet
        FlowStateSet.ClearStaticStates();

        FlowService flowService = GetService<FlowService>();

        // Register the UI curtain with the FlowService.
        UICurtain curtainUI = FindObjectOfType<UICurtain>();
        flowService.SetCurtainUI(curtainUI);

        // Register the PSDK back command intercept with the FlowService.
        flowService.SetBackCommandIntercept(new PSDKBackCommandIntercept());

        // Register for tutorial scene listener.
        flowService.AddListener(new TutorialFlowServiceListener());
        flowService.AddListener(new PSDKCrashBreadcrumbsFlowServiceListener());

        // Show the Banner ads.
        PSDKService psdkService = GlobalDirector.Service<PSDKService>();
        if (psdkService != null)
        {
            psdkService.ShowBannerAds();
            psdkService.ReportLocation(PSDKService.PSDKLocation.inScene);
        }

        // Pushed last, after the curtain, back intercept and listeners are in place.
        flowService.PushState(new FSCharacterSelect());
    }
}
