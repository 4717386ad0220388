// Stand-in for Unity's Application, Time, Debug, Resources, SceneManager and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        static readonly List<Func<bool>> s_WantsToQuit = new List<Func<bool>>();
        /// <summary>
        /// Unity's Windows player reports its executable's _Data folder here, while this stub uses
        /// a Data folder under the application's base directory.
        /// </summary>
        internal static string s_DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        internal static string s_PersistentDataPath;
        public static string dataPath => s_DataPath;
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                // The Linux player's layout is used even though platform reports WindowsPlayer,
                // whose Unity path lies under AppData/LocalLow.
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }
        internal static string s_ConsoleLogPath;
        public static string consoleLogPath => s_ConsoleLogPath ?? Path.Combine(persistentDataPath, "Player.log");
        /// <summary>
        /// This is the bare system temp folder, while Unity adds company and product folders
        /// beneath it.
        /// </summary>
        public static string temporaryCachePath => Path.GetTempPath();
        public static string companyName { get; internal set; } = "DefaultCompany";
        public static string productName { get; internal set; } = "Player";
        public static string version { get; internal set; } = "1.0.0";
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        internal static readonly List<string> OpenedUrls = new List<string>();

        public static event Func<bool> wantsToQuit { add => s_WantsToQuit.Add(value); remove => s_WantsToQuit.Remove(value); }
        internal static Func<bool>[] WantsToQuitHandlers() => s_WantsToQuit.ToArray();
        public static void Quit() => Engine.Quit();
        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged, where Unity hands it to the system to open.
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => Engine.RealTime;
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        public static event Action<string, LogType> Logged;
        internal static System.IO.TextWriter PlayerLog;   // the player's log file, Application.consoleLogPath
        static void Write(LogType type, string text)
        {
            lock (s_Lock)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
                PlayerLog?.WriteLine(prefix + text);
                PlayerLog?.Flush();
            }
            Logged?.Invoke(text, type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab = Engine.PrefabProvider?.Invoke(path);
            if (prefab != null)
            {
                if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            // The art of the project is not in this repository: an image asked for by path is a blank placeholder.
            if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                return new Texture2D(2, 2) { name = Path.GetFileName(path) };
            if (systemTypeInstance == typeof(Sprite))
                return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            // Any other asset type gives null here, where Unity would load it from a Resources
            // folder.
            return null;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        /// <summary>
        /// These are fixed values, while Unity reports the actual display.
        /// </summary>
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
    }

    public enum CursorMode { Auto }
    public static class Cursor
    {
        public static Texture2D current { get; private set; }
        /// <summary>
        /// Only the texture is kept and the hotspot and mode are ignored, where Unity changes the
        /// cursor that is shown.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadScene(sceneName);
    }
}
