/*
 * Saves a media file to the device gallery through a Java plugin. Both methods get the current
 * Android activity from UnityPlayer and call static methods of the plugin class with it. The photo
 * path is passed straight through. The video path is first checked for external-storage
 * permission, which is requested if missing. The save runs only if a second check, made right
 * after the request, succeeds.
 */
using UnityEngine;

public static class NativeMediaAlbum
{
    public static void SavePhotoToAlbum(string imagePath)
    {
        // Each using block disposes its Java reference when the call returns.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass normalClass = new AndroidJavaClass("com.elvetra.unityandroidspookplugins.MainActivity"))
                {    
                    normalClass.CallStatic("media_savePhotoToGallery", currentActivity, imagePath);
                }
            }
        }
    }

    public static void SaveVideoToAlbum(string videoPath)
    {
        using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var normalClass = new AndroidJavaClass("com.elvetra.unityandroidspookplugins.MainActivity"))
                {
                    if(!normalClass.CallStatic<bool>("hasExternalStoragePermission", currentActivity))
                    {
                        normalClass.CallStatic("tryRequestExternalStoragePermission", currentActivity);
                    }

                    // If this check fails, the method returns without saving and reports nothing
                    // to the caller.
                    if(normalClass.CallStatic<bool>("hasExternalStoragePermission", currentActivity))
                    {
                        normalClass.CallStatic("media_saveVideoToGallery", currentActivity, videoPath);
                    }
                }   
            }
        }
    }
}
