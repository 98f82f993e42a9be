// Stand-in for the engine's runtime services the scripts call: Time, Input, Application, Screen,
// Debug, PlayerPrefs, Resources, Random and the yield instructions. Not the engine; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is a constant in this stub. In Unity, fixedDeltaTime can be set, and 0.02 is only
        /// its default.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;
        static int frame;
        public static float timeScale = 1f;
        /// <summary>
        /// Every frame lasts exactly one fixed step scaled by timeScale. Unity's deltaTime instead
        /// follows the real time between frames.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
        public static double timeAsDouble { get; private set; }
        public static int frameCount { get { return frame; } }
        internal static void BeginFrame() { frame++; if (frame > 1) timeAsDouble += deltaTime; }
        internal static void Reset() { frame = 0; timeAsDouble = 0; timeScale = 1f; }
    }

    public enum KeyCode { None = 0, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>(), down = new HashSet<string>();
        public static Vector3 mousePosition;

        /// <summary>The host presses a button (or "Mouse0"): it reads as down for the next frame.</summary>
        public static void Press(string button) { lock (pressed) pressed.Add(button); }
        /// <summary>
        /// Any name reads as a button here. Unity throws an ArgumentException for a button that is
        /// not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
        internal static void BeginFrame() { lock (pressed) { down.UnionWith(pressed); pressed.Clear(); } }
        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { pressed.Clear(); down.Clear(); mousePosition = Vector3.zero; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get { return Language(CultureInfo.CurrentUICulture); } }

        static SystemLanguage Language(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "ja": return SystemLanguage.Japanese;
                case "en": return SystemLanguage.English;
                case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                default: return SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
        public static void ExternalEval(string script) { Console.WriteLine("browser eval: " + script); }
        /// <summary>
        /// Only prints and sets a flag for the host, whereas Unity's Quit ends the player. OpenURL
        /// and ExternalEval above likewise only print.
        /// </summary>
        public static void Quit() { Console.WriteLine("quit"); Player.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
        public static void LogError(object message) { Console.WriteLine("error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("exception: " + exception); }
    }

    /// <summary>Saved settings, kept in a file when FilePath is set (one a player), else in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        public static string FilePath
        {
            get { return file; }
            set
            {
                file = value;
                values.Clear();
                if (file == null || !File.Exists(file)) return;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] p = line.Split('\t');
                    if (p.Length < 3) continue;
                    string text = Uri.UnescapeDataString(p[2]);
                    values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                        : p[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key)
                + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
        /// <summary>
        /// Every Set writes the whole file at once. Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        static void Set(string key, object value) { values[key] = value; Save(); }
        internal static void Reset() { file = null; values.Clear(); }
    }

    /// <summary>What the host registered under a path, else null.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { return assets.TryGetValue(path, out Object a) ? a : null; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        internal static void Reset() { assets.Clear(); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>Includes min and excludes max; a range given backwards (min &gt; max) gives a value between the two.</summary>
        public static int Range(int min, int max) { return min == max ? min : min + (int)Math.Floor(random.NextDouble() * (max - min)); }
        /// <summary>
        /// Max is excluded because NextDouble stays below 1. Unity's float Range includes both
        /// ends.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
