// Stand-in for Unity's PlayerPrefs (the string preferences the game uses): written from Unity's documented
// behaviour. The preferences are kept in memory and in the JSON file PlayerPrefs.json under
// Application.persistentDataPath: read on first use, written by Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> strings;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Data
        {
            get
            {
                if (strings != null) return strings;
                strings = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    try { strings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? strings; }
                    catch (JsonException) { }
                }
                return strings;
            }
        }

        public static void SetString(string key, string value) { Data[key] = value ?? ""; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
    }
}
