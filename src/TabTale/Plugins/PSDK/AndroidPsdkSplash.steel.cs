/*
 * Android splash service: SetupSplash registers a Unity splash delegate Java object by making a
 * static call on the service manager's Java class.
 */
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class AndroidPsdkSplash : IPsdkSplash, IPsdkAndroidService
    {
        AndroidPsdkServiceMgr _sm;

        public AndroidPsdkSplash(IPsdkServiceManager sm)
        {
            // Precondition: the manager must be an AndroidPsdkServiceMgr, otherwise the as-cast
            // leaves _sm null and SetupSplash throws a NullReferenceException.
            _sm = sm as AndroidPsdkServiceMgr;
        }

        /////////////////////////
        // IPsdkService
        ///////////////

        public bool SetupSplash()
        {
            _sm.JavaClass.CallStatic ("setSplashDelegate", new AndroidJavaObject("com.tabtale.publishingsdk.unity.UnitySplashDelegate"));
            return true;
        }

        public IPsdkSplash GetImplementation()
        {
            return this;
        }

        /////////////////////////
        // IPsdkAndroidService
        //////////////

        public AndroidJavaObject GetUnityJavaObject()
        {
            return null;
        }

        public void psdkStartedEvent()
        {
            GetUnityJavaObject();
        }
    }
}
