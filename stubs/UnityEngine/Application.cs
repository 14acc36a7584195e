// Stand-in for UnityEngine.Application: the paths the host sets (defaults: the repository's streaming assets, a temp folder), the log events, Quit.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        static string s_StreamingAssetsPath, s_PersistentDataPath, s_DataPath, s_TemporaryCachePath;

        static Application() { EngineHost.Init(); }

        // The host's start sets these; a test may set them to a folder of its own.
        public static string streamingAssetsPath { get => s_StreamingAssetsPath ??= Path.Combine(RepositoryRoot, "001_ECS", "StreamingAssets"); set => s_StreamingAssetsPath = value; }
        public static string persistentDataPath { get => s_PersistentDataPath ??= Path.Combine(Path.GetTempPath(), "WarehouseEditor", "persistent"); set => s_PersistentDataPath = value; }
        public static string dataPath { get => s_DataPath ??= Path.Combine(persistentDataPath, "Data"); set => s_DataPath = value; }
        public static string temporaryCachePath { get => s_TemporaryCachePath ??= Path.Combine(Path.GetTempPath(), "WarehouseEditor", "cache"); set => s_TemporaryCachePath = value; }

        /// <summary>The repository this build came from (its StreamingAssets ship there).</summary>
        public static string RepositoryRoot =>
            typeof(Application).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "RepositoryRoot")?.Value
            ?? Directory.GetCurrentDirectory();

        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.ChineseSimplified;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>Ends EngineHost.Run after this frame; scripts get OnApplicationQuit.</summary>
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            EngineHost.RequestQuit();
        }

        // there is no browser: the request is only logged
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        internal static void RaiseQuitting() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type, bool mainThread)
        {
            try
            {
                if (mainThread) logMessageReceived?.Invoke(condition, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }
    }
}
