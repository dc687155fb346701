/*
 * Mirrors parts of UnityEngine.Application: most properties forward to it, persistentDataPath asks
 * an Android Java plugin instead, and Quit does nothing.
 */
using System;
using UnityEngine;

namespace LordeRix
{
    public static class Application
    {
        public static bool isPlaying
        {
            get
            {
                return UnityEngine.Application.isPlaying;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // Each Java handle is wrapped in using so its JNI reference is released when the
                // getter returns.
                using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                using (var activity = new AndroidJavaClass("com.elvetra.unityandroidspookplugins.MainActivity"))
                {
                    // Calls the plugin's static getExternalStoragePath with the app identifier and
                    // returns its string, which needs an Android player.
                    return activity.CallStatic<string>("getExternalStoragePath", UnityEngine.Application.identifier);
                }
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                return UnityEngine.Application.temporaryCachePath;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                return UnityEngine.Application.streamingAssetsPath;
            }
        }

        public static string dataPath
        {
            get
            {
                return UnityEngine.Application.dataPath;
            }
        }

        [Obsolete("Application.Quit is locked. Use the LordeRix.SceneService.LoadScene instead.")]
        public static void Quit()
        {
            // Returns at once, so code calling this Quit never exits; SceneService.QuitApplication
            // is what reaches UnityEngine.Application.Quit.
            return;
        }
    }
}
