// Stand-in for UnityEngine.Application: folders set by the host, log message event, quit request, opened addresses logged.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The data folder given to the host.</summary>
        public static string persistentDataPath { get; internal set; }

        /// <summary>A folder inside the data folder, so its parent (where the game keeps Logs and Mods) is the data folder.</summary>
        public static string dataPath { get; internal set; }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => EngineHost.QuitRequested = true;

        // There is no browser here: the address is logged, not opened.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void ResetLogListeners() => logMessageReceived = null;
    }
}
