// Stand-in for Unity's Application: written from Unity's documented behaviour. Settings come from
// environment variables: UNITY_PERSISTENT_DATA_PATH (default: a folder under the system temp folder),
// UNITY_SYSTEM_LANGUAGE (default English), UNITY_INTERNET_REACHABILITY (default ReachableViaLocalAreaNetwork).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY"), out NetworkReachability r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>Opens nothing here: the address is kept in OpenedUrls.</summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        /// <summary>At the end of the frame OnApplicationQuit is sent and the loop stops.</summary>
        public static void Quit() { PlayerLoop.QuitRequested = true; }
    }
}
