/*
 * Flow state for a "more apps" screen whose UI is found in the scene, with "close" popping the
 * state. Each time it becomes active, it reports its location to the PSDK service and may show an
 * ad.
 */
using UnityEngine;
using LordeRix;

public class FSMoreApps : FSGMAD
{
    private const string k_name = "MoreApps";
    private UILobbyMoreApps m_UIBase = null;

    public FSMoreApps() : base(FlowStateType.MORE_APPS, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        m_MAD.Add("close", new FAPopStateCommand());
    }

    public override bool AcquireUIFromScene()
    {
        m_UIBase = GameObject.FindObjectOfType<UILobbyMoreApps>();
        m_UIBase.Initialize(this);

        m_ui = m_UIBase;

        return m_UIBase != null;
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }

    public override void StartActiveState()
    {
        base.StartActiveState();
        // Location reporting runs only when a PSDK service is registered, using the moreApps
        // location.
        var psdkService = LordeRix.GlobalDirector.Service<PSDKService>();
        if (psdkService != null)
        {
            PSDKService.PSDKLocation psdkLocation = PSDKService.PSDKLocation.moreApps;
            psdkService.ReportLocation(psdkLocation);
        }

        // If the ad service shows an immediate ad for the MOREAPPS source, the flow service pops
        // the state right away. The screen is therefore left as soon as it became active.
        if (LordeRix.GlobalDirector.Service<AdService>().ShowImmediateAd(AdService.AdSource.MOREAPPS))
        {
            LordeRix.LocalDirector.GetInstance().GetService<FlowService>().PopState();
        }
    }
}
