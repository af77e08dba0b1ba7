// Stand-in for the Unity engine (not rebuilt): Application (paths and platform from the Engine settings),
// Time, Debug with the log callback, Resources (prefabs and text assets under Assets/Resources), PlayerPrefs
// (kept in the persistent folder) and the immediate-mode GUI (draws nothing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback registered;
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return Engine.Platform; } }
        /// <summary>
        /// isPlaying is fixed at true here, as in a built player; Unity gives false in the editor
        /// outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        public static string dataPath { get { return Path.Combine(Engine.ProjectRoot, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string temporaryCachePath
        {
            get
            {
                // One shared folder under the system temp path stands in for the cache path, which
                // Unity makes per application.
                string path = Path.Combine(Path.GetTempPath(), "game-cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevelAdditive(string name)
        {
            // The scene is built during this call, with Awake and OnEnable run before it returns;
            // Unity does not finish the load within the call.
            Engine.LoadScene(name);
        }

        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            registered?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text);
            Application.Log(text, stackTrace ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
    }

    public static class Resources
    {
        /// <summary>A prefab (Assets/Resources/&lt;path&gt;.prefab, one script name a line) loads as an inactive
        /// template GameObject; &lt;path&gt;.txt or .bytes loads as a TextAsset; anything else is absent.</summary>
        public static Object Load(string path)
        {
            var prefab = Engine.LoadPrefab(path);
            if (prefab != null) return prefab;
            // A prefab at the same path hides a text asset, so Load(path, typeof(TextAsset)) then
            // gives null; Unity picks the asset of the asked type.
            foreach (var ext in new[] { ".txt", ".bytes", ".json" })
            {
                string file = Path.Combine(Engine.ProjectRoot, "Assets", "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }

        public static Object Load(string path, Type type)
        {
            var asset = Load(path);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object[] LoadAll(string path, Type type)
        {
            string folder = Path.Combine(Engine.ProjectRoot, "Assets", "Resources", path);
            if (!Directory.Exists(folder)) return new Object[0];
            return Directory.GetFiles(folder).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f))))
                .Where(o => o != null && type.IsInstanceOfType(o)).Distinct().ToArray();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Each Set rewrites the whole file, where Unity keeps changes in memory until Save or
            // quit.
            Save();
        }

        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        /// <summary>
        /// Values are stored as text, so SetString("5") reads back as 5 here; Unity gives the
        /// default for a key stored as a string.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
