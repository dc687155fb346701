/*
 * Editor splash service: setup and splash-image registration return true without doing anything,
 * and the psdk started event tells the editor lifecycle manager that the splash is done.
 */
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class UnityEditorPsdkSplash : IPsdkSplash
    {
        private IPsdkServiceManager _psdkServiceManager;

        public UnityEditorPsdkSplash(IPsdkServiceManager sm)
        {
            _psdkServiceManager = sm;
        }

        /////////////////////////
        // IPsdkService
        /////////////

        public bool SetupSplash()
        {
            return true;
        }

        public bool AddSplashImage(string imagePath, long minMillisecondsTime)
        {
            return true;
        }

        public IPsdkSplash GetImplementation()
        {
            return this;
        }

        /////////////////////////
        // IPsdkSplash
        ////////////
        

        public void psdkStartedEvent()
        {
            sendSplashIsDoneMessage();
        }

        private void sendSplashIsDoneMessage()
        {
            // Gets the lifecycle manager from the stored service manager, then casts its
            // implementation; if that is not the editor lifecycle type, the as-cast yields null
            // and no message is sent.
            IPsdkAppLifeCycleManager appLifecyleManager = _psdkServiceManager.GetAppLifecycleManager();
            UnityEditorPsdkAppLifeCycleManager unityPsdkAppLifeCycleManagerImp = appLifecyleManager.GetImplementation () as UnityEditorPsdkAppLifeCycleManager;
            if (unityPsdkAppLifeCycleManagerImp != null) {
                unityPsdkAppLifeCycleManagerImp.SplashIsDone();
            }
        }
    }
}
