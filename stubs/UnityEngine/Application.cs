// Stand-in for UnityEngine (Unity engine): Application, Screen, SystemInfo and Handheld, with the
// platform and network enums they answer with.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The platforms the game can run on.</summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    /// <summary>How the device can reach the internet.</summary>
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>
    /// The running application. Its folders are under Engine.DataPath; the platform is
    /// Engine.Platform (a desktop program by default); there is no network unless
    /// Engine.InternetReachability says so.
    /// </summary>
    public static class Application
    {
        private const string k_identifier = "com.company.salon";

        internal static int s_targetFrameRate = -1;

        public static string persistentDataPath
        {
            get { return Folder(Engine.DataPath); }
        }

        public static string temporaryCachePath
        {
            get { return Folder(Path.Combine(Engine.DataPath, "Cache")); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(Engine.DataPath, "StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return Path.Combine(Engine.DataPath, "AppData"); }
        }

        public static string identifier
        {
            get { return k_identifier; }
        }

        public static RuntimePlatform platform
        {
            get { return Engine.Platform; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Engine.InternetReachability; }
        }

        public static int targetFrameRate
        {
            get { return s_targetFrameRate; }
            set { s_targetFrameRate = value; }
        }

        /// <summary>The active scene's name.</summary>
        public static string loadedLevelName
        {
            get { return Engine.ActiveSceneName; }
        }

        /// <summary>Prints "OpenURL &lt;url&gt;" and keeps the URL in Engine.LastOpenedUrl.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
            Engine.LastOpenedUrl = url;
        }

        /// <summary>Sets Engine.QuitRequested; the host ends the run.</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        private static string Folder(string in_path)
        {
            Directory.CreateDirectory(in_path);
            return in_path;
        }
    }

    /// <summary>The screen: a fixed portrait phone screen.</summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 320f; }
        }
    }

    /// <summary>The device's hardware.</summary>
    public static class SystemInfo
    {
        /// <summary>Megabytes of memory: a phone with plenty.</summary>
        public static int systemMemorySize
        {
            get { return 2048; }
        }
    }

    /// <summary>Controls of a movie played full screen.</summary>
    public enum FullScreenMovieControlMode
    {
        Full,
        Minimal,
        CancelOnInput,
        Hidden
    }

    /// <summary>How a full screen movie is scaled.</summary>
    public enum FullScreenMovieScalingMode
    {
        None,
        AspectFit,
        AspectFill,
        Fill
    }

    /// <summary>Phone features.</summary>
    public static class Handheld
    {
        /// <summary>Prints "Video &lt;path&gt;"; the movie has played when the call returns, as on a phone where the call blocks.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Video " + path);
            return true;
        }
    }
}
