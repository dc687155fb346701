/*
 * iOS splash service that does no work: the manager argument is ignored, SetupSplash always
 * returns false through a static helper, and the started event is empty.
 */
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    class IphonePsdkSplash : IPsdkSplash
    {

        public IphonePsdkSplash(IPsdkServiceManager sm)
        {

        }

        static bool psdkSetupUnitySplash()
        {
            return false;
        }

        public bool SetupSplash()
        {
            return psdkSetupUnitySplash();
        }

        /**
         * Returns object that implements IPsdkService interface.
         **/
        public IPsdkSplash GetImplementation()
        {
            return this;
        }

        public void psdkStartedEvent()
        {
        }
    }
}
