// Engine stand-in: UnityEngine.Application and its enums; written from their callers in src.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ApplicationInstallMode
    {
        Unknown = 0,
        Store = 1,
        DeveloperBuild = 2,
        Adhoc = 3,
        Enterprise = 4,
        Editor = 5
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly object logLock = new object();
        private static string dataFolder;

        public static event LogCallback logMessageReceived;
        /// <summary>URLs the game asked to open; the stand-in opens nothing.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static void ResetState()
        {
            OpenedUrls.Clear();
            targetFrameRate = -1;
            platform = RuntimePlatform.LinuxPlayer;
        }

        internal static void Log(string condition, LogType type, string stackTrace = "")
        {
            lock (logLock)
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
        }

        /// <summary>The folder of this machine that stands for the device's data folder; tests point it elsewhere.</summary>
        public static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    dataFolder = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "RacingGame");
                }
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            set { dataFolder = value; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Settable here and reset to LinuxPlayer by ResetState; in Unity it is read-only and
        /// reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get { return DataFolder.Replace('\\', '/'); }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/'); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English in this stub; Unity reports the language the device is set to.
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed to local-network reach here whatever the machine's network state, unlike
            // Unity, which reports the current connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static ApplicationInstallMode installMode
        {
            get { return ApplicationInstallMode.DeveloperBuild; }
        }

        public static void OpenURL(string url)
        {
            // The URL is only recorded in OpenedUrls; Unity hands it to the system to open.
            OpenedUrls.Add(url);
        }

        /// <summary>Sends OnApplicationQuit to the scripts and asks the host loop to stop.</summary>
        public static void Quit()
        {
            if (Engine.QuitRequested)
            {
                return;
            }
            Engine.SendToAll("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }
}
