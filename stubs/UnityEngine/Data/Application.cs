// Stand-in for UnityEngine.Application (the Unity engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The running application as an Android player would report it. The data folders lie under the
    /// folder named by the environment variable GAME_DATA_DIR (a "gamedata" folder in the system's
    /// temporary folder when it is unset), read on every call so each test or run can have its own.
    /// OpenURL opens no browser: it records the URL and prints it.
    /// </summary>
    public sealed class Application
    {
        public delegate void LowMemoryCallback();

        /// <summary>The environment variable naming the folder that holds persistentDataPath and temporaryCachePath.</summary>
        public const string DataDirVariable = "GAME_DATA_DIR";

        private static int frameRate = -1;
        private static string versionSetting = "1.0.0";
        private static string identifierSetting = "com.example.game";

        static Application() { EngineHost.Resetting += Reset; }

        private Application() { }

        /// <summary>Raised by the host (EngineHost or a test) through RaiseLowMemory; nothing else raises it.</summary>
        public static event LowMemoryCallback lowMemory;

        /// <summary>The last URL given to OpenURL (for the host and tests); null when none.</summary>
        public static string lastOpenedURL { get; set; }

        /// <summary>True once Quit was called (for the host and tests).</summary>
        public static bool quitRequested { get; set; }

        /// <summary>The exit code given to the last Quit call.</summary>
        public static int quitExitCode { get; set; }

        // ---- folders ----

        /// <summary>GAME_DATA_DIR, or the temporary folder's "gamedata"; created if missing.</summary>
        internal static string DataRoot()
        {
            var dir = Environment.GetEnvironmentVariable(DataDirVariable);
            if (string.IsNullOrWhiteSpace(dir)) dir = Path.Combine(Path.GetTempPath(), "gamedata");
            dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string Under(string child)
        {
            var path = Path.Combine(DataRoot(), child);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Under("persistent"); } }
        public static string temporaryCachePath { get { return Under("cache"); } }

        /// <summary>The Resources/StreamingAssets folder beside the running program.</summary>
        public static string streamingAssetsPath { get { return Path.Combine(ProgramFolder(), "Resources", "StreamingAssets"); } }

        public static string dataPath { get { return ProgramFolder(); } }

        private static string ProgramFolder() { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }

        // ---- the platform ----

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }

        public static string version { get { return versionSetting; } }
        public static string identifier { get { return identifierSetting; } }

        /// <summary>Sets what version and identifier report (for the host and tests).</summary>
        public static void SetVersion(string version, string identifier = null)
        {
            versionSetting = version ?? "1.0.0";
            if (identifier != null) identifierSetting = identifier;
        }

        public static int targetFrameRate { get { return frameRate; } set { frameRate = value; } }
        public static bool runInBackground { get; set; }

        /// <summary>The reachability reported; settable by tests to simulate going offline.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }

        // ---- actions ----

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Out.WriteLine("OpenURL: " + url);
        }

        public static void Quit() { Quit(0); }

        public static void Quit(int exitCode)
        {
            quitRequested = true;
            quitExitCode = exitCode;
        }

        /// <summary>Raises lowMemory, as the system would when memory runs short.</summary>
        public static void RaiseLowMemory() { lowMemory?.Invoke(); }

        /// <summary>Forgets the stored settings and recorded calls, and makes PlayerPrefs load again from the current folder.</summary>
        internal static void Reset()
        {
            frameRate = -1;
            runInBackground = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            lastOpenedURL = null;
            quitRequested = false;
            quitExitCode = 0;
            lowMemory = null;
            PlayerPrefs.Unload();
        }
    }
}
