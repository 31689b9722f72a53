// Stand-in for UnityEngine.Application (an Android release build), its enums, and Handheld (vibration is printed).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 23,
        ChineseSimplified = 40
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static string identifier => "com.example.game";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This is always reachable in this stub; Unity reports the device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        // From LANG: ja → Japanese, zh → ChineseSimplified, else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ja") ? SystemLanguage.Japanese : lang.StartsWith("zh") ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        // The folder in GAME_DATA_DIR, else save/ in the current folder; created on demand.
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// This only prints in this stub; Unity hands the URL to the device to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Vibrate");
    }
}
