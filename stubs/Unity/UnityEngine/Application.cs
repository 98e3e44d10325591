// Stand-in for UnityEngine.Application, Time, Screen, SystemInfo, Resources, GUIUtility, UnityException.
// Paths: persistentDataPath from env UNITY_PERSISTENT_DATA_PATH, streamingAssetsPath from
// UNITY_STREAMING_ASSETS_PATH, dataPath from UNITY_DATA_PATH; each defaults to a writable folder under
// the temp folder (<temp>/unity-standin/...). The setters let the start program or tests set them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Hungarian = 18, Unknown = 42
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string _persistentDataPath, _streamingAssetsPath, _dataPath;

        static string setting(string env, string sub)
        {
            string p = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-standin", sub);
            Directory.CreateDirectory(p);
            return p;
        }
        public static string persistentDataPath
        {
            get { return _persistentDataPath ?? (_persistentDataPath = setting("UNITY_PERSISTENT_DATA_PATH", "persistent")); }
            set { _persistentDataPath = value; }
        }
        public static string streamingAssetsPath
        {
            get { return _streamingAssetsPath ?? (_streamingAssetsPath = setting("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets")); }
            set { _streamingAssetsPath = value; }
        }
        public static string dataPath
        {
            get { return _dataPath ?? (_dataPath = setting("UNITY_DATA_PATH", "Data")); }
            set { _dataPath = value; }
        }
        public static string temporaryCachePath { get { return setting("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }
        public static bool isEditor { get; set; }
        /// <summary>
        /// isPlaying is fixed at true in this stub, whereas Unity reports false in the editor
        /// outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This value is fixed at false and does not follow platform, so setting platform to
        /// Android still gives false, unlike Unity, which reports true on Android and iOS.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// Unity's platform is read-only. Here it is settable, and its default is taken from the
        /// host OS. The default is always a Player value, even when isEditor is set.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get; set; } = "0.0.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The URLs OpenURL was called with (no browser is opened).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }

        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static void raiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            foreach (GameObject go in SceneManagement.SceneManager.allGameObjects())
                foreach (Component c in go.componentsSnapshot())
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Lifecycle.call(mb, "OnApplicationQuit");
            quitting?.Invoke();
            // Unity writes the player prefs when the application quits
            PlayerPrefs.Save();
            // The exit code is ignored: the stub only sets a flag and does not end the process,
            // whereas a Unity player exits with that code.
            HostLoop.quitRequested = true;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return HostLoop.deltaTime * timeScale; } }
        public static float unscaledDeltaTime { get { return HostLoop.deltaTime; } }
        /// <summary>
        /// Time.time here ignores timeScale, unlike Unity, where time advances by scaled frame
        /// deltas. As a result, time, unscaledTime and timeSinceLevelLoad all give the same value.
        /// </summary>
        public static float time { get { return HostLoop.time; } }
        public static float unscaledTime { get { return HostLoop.time; } }
        /// <summary>
        /// This does not reset when a scene loads, unlike Unity.
        /// </summary>
        public static float timeSinceLevelLoad { get { return HostLoop.time; } }
        public static float realtimeSinceStartup { get { return (float)HostLoop.realClock.Elapsed.TotalSeconds; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return HostLoop.frameCount; } }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public struct Resolution { public int width; public int height; public int refreshRate; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Both overloads change width and height at once, whereas Unity's Screen.width and height
        /// are read-only and a new resolution takes effect only later.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, FullScreenMode mode) { Screen.width = width; Screen.height = height; fullScreenMode = mode; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName;
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>No Resources folders exist here: Load answers null.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return null; }
        public static Object Load(string path) { return null; }
        public static Object Load(string path, Type systemTypeInstance) { return null; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        /// <summary>
        /// The operation is returned already complete, because there is nothing to unload.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.complete(); return op; }
    }

    public class GUIUtility
    {
        /// <summary>The clipboard, stored.</summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }
}
