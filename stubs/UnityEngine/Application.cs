// Stand-in for the engine's Application, Screen, SystemInfo, QualitySettings, Caching and Gizmos: settings a caller can set, fixed device answers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string dataPathValue, persistentDataPathValue;
        // The game's version string; start/ and tests may set it.
        public static string version { get; set; } = "1.0.0";
        public static string dataPath => dataPathValue ??= Path.Combine(EngineLoop.RepoRoot, "MissionEvent");
        // Default when no folder is set: one of this process's own, emptied by EngineLoop.Reset.
        internal static readonly string DefaultPersistentDataPath = Path.Combine(Path.GetTempPath(), "MissionEvent", "persistent-" + Environment.ProcessId);
        public static string persistentDataPath => Existing(persistentDataPathValue ??= DefaultPersistentDataPath);
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Existing(Path.Combine(Path.GetTempPath(), "MissionEvent", "cache"));
        static string Existing(string dir) { Directory.CreateDirectory(dir); return dir; }
        public static string identifier { get; set; } = "com.example.app";
        [Obsolete] public static string bundleIdentifier => identifier;
        /// <summary>
        /// Settable here, as are internetReachability and systemLanguage, so a caller can pose as
        /// another device; in Unity these are read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool genuine => true;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isFocused { get; internal set; } = true;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        // URLs passed to OpenURL, in order.
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// The URL is only recorded; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => OpenedUrls.Add(url);
        // Set once Quit was called; the stand-in does not end the process.
        public static bool QuitRequested { get; private set; }
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            PlayerPrefs.Save();
            EngineLoop.Broadcast("OnApplicationQuit", null);
        }

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetState()
        {
            OpenedUrls.Clear();
            logMessageReceived = null; logMessageReceivedThreaded = null;
            QuitRequested = false;
            isFocused = true;
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.English;
            version = "1.0.0";
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; in Unity, Screen.width and height are read-only and change through
        /// SetResolution.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// Width, height and fullScreen change at once here; Unity applies a new resolution when
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }

        internal static void ResetState()
        {
            width = 1920; height = 1080; dpi = 320f;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Generic Device";
        public static string deviceName { get; set; } = "device";
        public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";
        /// <summary>
        /// Fixed device answers, settable here; in Unity these come from the device and cannot be
        /// set.
        /// </summary>
        public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Caching
    {
        /// <summary>
        /// Always true here; in Unity, Caching.ready depends on the cache system being ready.
        /// </summary>
        public static bool ready => true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing; in Unity it draws in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
