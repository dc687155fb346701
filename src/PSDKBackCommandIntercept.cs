/*
 * Passes back-command handling to PSDKMgr.Instance.OnBackPressed and returns its result.
 */
using TabTale;
using TabTale.Plugins.PSDK;

public class PSDKBackCommandIntercept : IFlowServiceBackCommandIntercept
{
    public bool HandleBackCommand()
    {
        return PSDKMgr.Instance.OnBackPressed();
    }    
}
