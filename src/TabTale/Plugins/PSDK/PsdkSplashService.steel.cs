/*
 * Splash service facade: the constructor picks an iOS, Android or editor implementation from
 * Application.platform, and every IPsdkSplash call is forwarded to that instance.
 */
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkSplashService : IPsdkSplash
    {
        private IPsdkSplash _impl;

        public PsdkSplashService(IPsdkServiceManager sm)
        {
            // Each implementation receives sm.GetImplementation() rather than sm itself, and the
            // Android splash needs that to be an AndroidPsdkServiceMgr; any other platform, such
            // as a Linux editor or a standalone build, throws, so construction fails.
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    _impl = new IphonePsdkSplash(sm.GetImplementation());
                    break;
                case RuntimePlatform.Android:
                    _impl = new AndroidPsdkSplash(sm.GetImplementation());
                    break;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    _impl = new UnityEditorPsdkSplash(sm.GetImplementation());
                    break;
                default:
                    throw new System.Exception("Platform not supported for Splash.");
            }
        }

        public bool SetupSplash()
        {
            return _impl.SetupSplash();
        }

        public IPsdkSplash GetImplementation()
        {
            return _impl;
        }

        public void psdkStartedEvent()
        {
            _impl.psdkStartedEvent();
        }
    }
}
