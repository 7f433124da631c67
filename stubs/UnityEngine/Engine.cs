// Stand-in of the Unity engine (headless): Time, Debug, Application, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float now, delta;
        static int frames;
        public static float timeScale = 1f;
        public static float time { get { return now; } }
        public static float deltaTime { get { return delta; } }
        public static int frameCount { get { return frames; } }
        internal static void Advance(float step) { delta = step * timeScale; now += delta; frames++; }
        internal static void Reset() { now = 0; delta = 0; frames = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        // The host turns the plain log off; errors always go to standard error.
        public static bool Verbose = true;
        public static void Log(object message) { if (Verbose) Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    public enum SystemLanguage { Korean, English, Spanish, German, Chinese, ChineseSimplified, ChineseTraditional, Japanese, Unknown }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity's read-only folder for the app, this is a settable field under the system
        /// temp path; PlayerPrefs reloads from the new folder when it changes.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "ShipTycoon");
        /// <summary>
        /// Stays English unless the host sets it, where Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool QuitRequested;
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Unity opens the URL in a browser; here it is only recorded in OpenedURLs and printed.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("OpenURL " + url); }
        /// <summary>
        /// Unity closes the player; here only QuitRequested is set, for the host to read.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
    }

    // Kept in a file under Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loaded_from;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null && loaded_from == FilePath) return values;
                values = new Dictionary<string, string>();
                loaded_from = FilePath;
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values) lines.Add(pair.Key + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
    }
}
