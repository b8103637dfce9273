// Stand-in for Unity's UnityEngine.Time, Input, KeyCode, Screen, Application, PlayerPrefs and Debug (fed and advanced by Host).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime;
        public static float time => (float)s_time;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_taps = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_now = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        internal static Vector2 s_scroll;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool anyKeyDown => s_down.Count > 0;
        public static bool GetKey(KeyCode key) => s_now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        // Virtual buttons are named after their key ("Delete").
        public static bool GetButtonDown(string buttonName) => Enum.TryParse(buttonName, out KeyCode k) && GetKeyDown(k);
        /// <summary>
        /// Any other axis name gives 0 here, whereas Unity throws an ArgumentException for an axis
        /// not set up in the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A),
            "Vertical" => Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S),
            _ => 0f
        };
        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        internal static void Apply()
        {
            var now = new HashSet<KeyCode>(s_held);
            now.UnionWith(s_taps);
            s_taps.Clear();
            s_down = new HashSet<KeyCode>(now.Except(s_now));
            s_up = new HashSet<KeyCode>(s_now.Except(now));
            s_now = now;
            mouseScrollDelta = s_scroll;
            s_scroll = Vector2.zero;
        }

        internal static void Reset()
        {
            s_held.Clear(); s_taps.Clear(); s_now.Clear(); s_down.Clear(); s_up.Clear();
            s_scroll = mouseScrollDelta = Vector2.zero;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920x1080 unless set from inside the assembly; Unity reports the actual screen
        /// or window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Only sets a flag here; Unity closes the player, and ignores the call in the Editor.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    // Saved as "type key value" lines (key and strings URL-escaped) in persistentDataPath/playerprefs.txt.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split(' ')).Where(p => p.Length == 3))
                        s_prefs[Uri.UnescapeDataString(p[1])] = p[0] switch
                        {
                            "i" => int.Parse(p[2], CultureInfo.InvariantCulture),
                            "f" => float.Parse(p[2], CultureInfo.InvariantCulture),
                            _ => Uri.UnescapeDataString(p[2])
                        };
                return s_prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(e =>
            (e.Value is int ? "i " : e.Value is float ? "f " : "s ") + Uri.EscapeDataString(e.Key) + " " +
            (e.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(e.Value, CultureInfo.InvariantCulture))));
    }

    public static class Debug
    {
        /// <summary>
        /// The context is ignored and the text goes to standard error; Unity uses the context to
        /// highlight that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context = null) => Write("", message);
        public static void LogWarning(object message, Object context = null) => Write("Warning: ", message);
        public static void LogError(object message, Object context = null) => Write("Error: ", message);
        /// <summary>
        /// Unlike Unity, a TargetInvocationException is unwrapped to its inner exception before it
        /// is written.
        /// </summary>
        public static void LogException(Exception exception, Object context = null) =>
            Write("Exception: ", exception is TargetInvocationException { InnerException: { } inner } ? inner : exception);
        public static void Assert(bool condition, object message = null) { if (!condition) Write("Assertion failed: ", message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        static void Write(string kind, object message) => Console.Error.WriteLine(kind + message);
    }
}
