// Stand-in for the engine's (Unity's) platform services: Debug, Application, Screen, SystemInfo,
// PlayerPrefs (kept in a file in the persistent data folder), JsonUtility and the touch keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception e) { Log("Exception: " + e); }
    }

    public enum SystemLanguage { English, Portuguese, Spanish, French, German, Unknown }

    public static class Application
    {
        /// <summary>Set by the host: where the game keeps its files.</summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "quizgame-data");
        /// <summary>Set by the host: the folder that holds the package's assets/ folder.</summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/');
        public static string version = "1.0";
        public static string bundleIdentifier = "com.example.quizgame";
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>
        /// Only prints the address, while Unity opens it with whatever the system uses for such
        /// addresses.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[open] " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, while Unity reports the real screen or window size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class TouchScreenKeyboard
    {
        /// <summary>No on-screen keyboard here, so it covers nothing.</summary>
        public static Rect area { get { return new Rect(0, 0, 0, 0); } }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        /// <summary>
        /// Saves the file on every write, while Unity writes its preferences to disk only on Save
        /// or when the app quits.
        /// </summary>
        static void Set(string key, string value) { Prefs[key] = value; Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return Prefs.TryGetValue(key, out v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, "i:" + value); }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Prefs.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // Public properties are written here and private fields marked SerializeField are not,
            // the reverse of Unity's JsonUtility.
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
