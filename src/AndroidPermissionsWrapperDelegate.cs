/*
 * Bridges a Java permissions callback into Unity: the proxy receives the result message and passes
 * it, by reflection, to a non-public OnRequestPermissionsResult method on the
 * AndroidPermissionsWrapper singleton.
 */
using UnityEngine;
using System.Reflection;

class AndroidPermissionsWrapperDelegate : AndroidJavaProxy 
{
    public AndroidPermissionsWrapperDelegate() : base("com.tabtale.publishingsdk.core.utils.permissions.AndroidPermissionsWrapperDelegate") 
    {
    }

    public void onRequestPermissionsResult(string message) 
    {
        //send to the singleton
        MethodInfo mi = AndroidPermissionsWrapper.Instance.GetType().GetMethod("OnRequestPermissionsResult", BindingFlags.Instance | BindingFlags.NonPublic);
        // If no such method is found, the message is dropped silently.
        if(mi != null)
        {
            // call private method...
            mi.Invoke(AndroidPermissionsWrapper.Instance, new object[] { message }); 
        }
    }
}
