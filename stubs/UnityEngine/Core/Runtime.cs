// Stands in for the Unity engine: Time, Input, Screen, Application, SystemInfo, QualitySettings, Debug and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        static float s_Time;
        static float s_DeltaTime;
        static float s_TimeScale = 1f;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }

        internal static void Advance()
        {
            // Each frame advances by a fixed 1/30 s times timeScale, where Unity measures the real
            // frame time; at timeScale 2, deltaTime is about 0.0667.
            s_DeltaTime = Step * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_TimeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3,
        A = 97,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static Vector3 s_MousePosition;
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
        static float s_Wheel;
        static bool s_Reset;

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool anyKey { get { return !s_Reset && s_Held.Count > 0; } }
        /// <summary>
        /// This is always 0 here, so GetTouch throws for any index; Unity reports the current
        /// touches.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetKey(KeyCode key) { return !s_Reset && s_Held.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyByName(name)); }
        public static bool GetKeyDown(string name) { return s_Down.Contains(KeyByName(name)); }

        /// <summary>
        /// Only the scroll wheel axis has a value and any other name gives 0 here, while Unity
        /// throws an ArgumentException for an axis that is not set up and fills axes such as
        /// Horizontal from input.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? s_Wheel : 0f; }

        // Everything reads as released for the rest of this frame; held keys count again from the next one.
        public static void ResetInputAxes()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Wheel = 0f;
            s_Reset = true;
        }

        // Unity's key names ("left shift", "a", "0", "space") and KeyCode names ("LeftShift").
        internal static KeyCode KeyByName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            switch (n)
            {
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "right": return KeyCode.RightArrow;
                case "left": return KeyCode.LeftArrow;
                case "right shift": return KeyCode.RightShift;
                case "left shift": return KeyCode.LeftShift;
                case "right ctrl": return KeyCode.RightControl;
                case "left ctrl": return KeyCode.LeftControl;
                case "right alt": return KeyCode.RightAlt;
                case "left alt": return KeyCode.LeftAlt;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            KeyCode code;
            if (Enum.TryParse(name.Trim(), true, out code) && code != KeyCode.None) return code;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // Host side: press, release or tap (down for one frame, released after it).
        internal static void SetKey(KeyCode key, bool? down)
        {
            if (down != false)
            {
                if (s_Held.Add(key)) s_Down.Add(key);
                if (down == null) s_Tapped.Add(key);
            }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }

        internal static void SetMouse(Vector3 position) { s_MousePosition = position; }
        internal static void SetWheel(float delta) { s_Wheel = delta; }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Wheel = 0f;
            s_Reset = false;
            foreach (KeyCode key in s_Tapped)
                if (s_Held.Remove(key)) s_Up.Add(key);
            s_Tapped.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Tapped.Clear();
            EndFrame();
            s_MousePosition = Vector3.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static int s_Width = 1280;
        static int s_Height = 720;
        static bool s_FullScreen;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        /// <summary>
        /// This is fixed at 96, where Unity reports the display's DPI, or 0 when it is unknown.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }

        public static Resolution[] resolutions
        {
            get
            {
                // This is a fixed list, where Unity returns the modes the monitor supports.
                int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                Resolution[] list = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1] };
                return list;
            }
        }

        // The player keeps the window size for its next start in its preferences, as Unity's does.
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            s_FullScreen = fullscreen;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            PlayerPrefs.SetInt("Screenmanager Fullscreen mode", fullscreen ? 1 : 0);
        }

        // At the player's start: the window size of the last run.
        internal static void Restore()
        {
            s_Width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280);
            s_Height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 720);
            s_FullScreen = PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 0) == 1;
        }

        internal static void Reset()
        {
            s_Width = 1280;
            s_Height = 720;
            s_FullScreen = false;
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WSAPlayerARM = 20 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();

        static int s_TargetFrameRate = -1;
        internal static bool s_Quit;

        // This platform never reports low memory, so no handler is kept.
        public static event LowMemoryCallback lowMemory { add { } remove { } }

        /// <summary>
        /// Platform, editor flag and version are fixed values here; Unity reports the running
        /// player and the version set for the build.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".config", "unity3d", "catalogue");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
                    case "sr": case "hr": case "bs": return SystemLanguage.SerboCroatian;
                    case "fo": return SystemLanguage.Faroese;
                }
                SystemLanguage language;
                string english = culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture.EnglishName : culture.Parent.EnglishName;
                return Enum.TryParse(english, out language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// This only sets a flag, whereas Unity's player exits the application.
        /// </summary>
        public static void Quit() { s_Quit = true; }
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { float mhz; return float.TryParse(CpuInfo("cpu MHz"), NumberStyles.Float, CultureInfo.InvariantCulture, out mhz) ? (int)mhz : 0; } }
        public static string processorType { get { return CpuInfo("model name") ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }

        static string CpuInfo(string key)
        {
            try
            {
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                    if (line.StartsWith(key) && line.Contains(":")) return line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (IOException) { }
            return null;
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;
        public static void SetQualityLevel(int index) { s_Level = index; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Warnings and errors go to standard output like Log, with no level marked, unlike Unity,
        /// which records each message with its log type.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine(exception.GetType().Name + ": " + exception.Message);
            if (exception.StackTrace != null) Console.Out.WriteLine(exception.StackTrace);
        }
        /// <summary>
        /// This does nothing, where Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// This only records the index, with no check against the build list; Unity logs an error
        /// for an index that is not in the build settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.s_PendingScene = sceneBuildIndex; }
    }
}
