// Stand-in for the Unity engine's services: Time, Input, Screen, Application, PlayerPrefs (a JSON file in
// Engine.PersistentDataPath), Resources (files under Engine.ResourcesFolder and registered assets), Debug, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.Now; } }
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.Now - Engine.LevelLoadTime); } }
    }

    public enum KeyCode
    {
        A = 97, D = 100, E = 101, Q = 113, S = 115, W = 119, Y = 121, Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        PageUp = 280,
        PageDown = 281,
        LeftControl = 306
    }

    /// <summary>Fed by Engine.HoldKeys and Engine.MouseDown, one frame at a time.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Pending = new HashSet<KeyCode>();
        internal static Vector3? PendingMouse;
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _heldBefore = new HashSet<KeyCode>();
        private static bool _mouseDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !_held.Contains(key) && _heldBefore.Contains(key); }
        /// <summary>
        /// Only button 0 is ever reported and other buttons are always false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseDown; }

        internal static void NextFrame()
        {
            _heldBefore = _held;
            _held = new HashSet<KeyCode>(Pending);
            Pending.Clear();
            _mouseDown = PendingMouse.HasValue;
            if (PendingMouse.HasValue) mousePosition = PendingMouse.Value;
            PendingMouse = null;
        }

        internal static void Reset()
        {
            Pending.Clear();
            PendingMouse = null;
            _held.Clear();
            _heldBefore.Clear();
            _mouseDown = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here, whereas Unity reports the real screen or window.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static string LoadedLevelName = "";

        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        public static string loadedLevelName { get { return LoadedLevelName; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; }

        /// <summary>The scene loads at the start of the next frame; the operation is done after that.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Engine.LoadSceneNextFrame(levelName);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, whereas Unity opens it.
            Engine.Log("OpenURL " + url);
        }
    }

    /// <summary>Kept in PlayerPrefs.json: ints as numbers, floats as numbers with a point, strings as strings.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); } }

        internal static void Forget()
        {
            _values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        if (p.Value.ValueKind == JsonValueKind.String) _values[p.Name] = p.Value.GetString();
                        else if (p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) _values[p.Name] = p.Value.GetSingle();
                        else _values[p.Name] = p.Value.GetInt32();
                    }
                }
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every change, whereas Unity keeps changes in memory until Save or
            // quit.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var text = new StringBuilder("{\n");
            var first = true;
            foreach (var pair in Values.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if (!first) text.Append(",\n");
                first = false;
                text.Append("  ").Append(JsonSerializer.Serialize(pair.Key)).Append(": ");
                if (pair.Value is string s)
                {
                    text.Append(JsonSerializer.Serialize(s));
                }
                else if (pair.Value is float f)
                {
                    var number = f.ToString("R", CultureInfo.InvariantCulture);
                    text.Append(number.IndexOfAny(new[] { '.', 'E' }) >= 0 ? number : number + ".0");
                }
                else
                {
                    text.Append(((int)pair.Value).ToString(CultureInfo.InvariantCulture));
                }
            }
            text.Append("\n}\n");
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(FilePath, text.ToString());
        }
    }

    /// <summary>Registered assets first, else a text file at the path (any extension) as a TextAsset.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            if (Engine.Resources.TryGetValue(path, out asset)) return asset;
            var folder = Path.Combine(Engine.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            // A file with any extension is read as text, whereas Unity gives a TextAsset only for
            // text file types and other asset types for the rest.
            var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : ReadText(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            var prefix = path.TrimEnd('/');
            foreach (var pair in Engine.Resources)
            {
                if ((prefix == "" || pair.Key.StartsWith(prefix + "/", StringComparison.Ordinal)) && pair.Value is T t) found.Add(t);
            }
            var folder = Path.Combine(Engine.ResourcesFolder, prefix);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!file.EndsWith(".meta", StringComparison.Ordinal)) found.Add((T)(Object)ReadText(file));
                }
            }
            return found.ToArray();
        }

        private static TextAsset ReadText(string file)
        {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Engine.Log("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class WWW
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
