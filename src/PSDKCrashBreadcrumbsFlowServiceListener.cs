/*
 * Records flow service events as crash-monitoring breadcrumbs. Each callback fetches the crash
 * tool from the PSDK manager and adds one text line naming the ready state, the state being
 * entered, or the new scene.
 */
using TabTale;
using TabTale.Plugins.PSDK;

public class PSDKCrashBreadcrumbsFlowServiceListener : IFlowServiceListener
{
    public void OnReady(FlowState in_state)
    {
        IPsdkCrashTool crashTool = PSDKMgr.Instance.GetCrashMonitoringToolService ();
        crashTool.AddBreadCrumb ("FlowState Ready: " + in_state.name);
    }

    public void OnTransition(FlowState in_oldState, FlowState in_newState)
    {
        IPsdkCrashTool crashTool = PSDKMgr.Instance.GetCrashMonitoringToolService ();
        // Only the state being entered is named; in_oldState is not written to the breadcrumb.
        crashTool.AddBreadCrumb ("FlowState Transition: " + in_newState.name);
    }

    public void OnSceneTransition(string in_newScene)
    {
        IPsdkCrashTool crashTool = PSDKMgr.Instance.GetCrashMonitoringToolService ();
        crashTool.AddBreadCrumb ("FlowScene Transition: " + in_newScene);
    }

}
