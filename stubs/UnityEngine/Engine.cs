// Stand-in for the Unity engine's services: Time, Input, PlayerPrefs (kept in a file), Resources,
// Application, Screen, SystemInfo, QualitySettings and Debug. Values a host or test can set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, realDelta, fixedDelta = 0.02f;
        internal static float fixedAccumulator;
        internal static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixed ? fixedDelta : scaledDelta;
        public static float unscaledDeltaTime => realDelta;
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value; }
        /// <summary>
        /// Inside FixedUpdate this still gives the frame's scaled time, unlike Unity, where
        /// Time.time there returns Time.fixedTime.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// The step is used whole, with no cap, unlike Unity, which limits it to
        /// Time.maximumDeltaTime; a one-second step here advances time and deltaTime by a full
        /// second times timeScale.
        /// </summary>
        internal static void Advance(float real)
        {
            realDelta = real;
            scaledDelta = real * timeScale;
            time += scaledDelta;
            unscaledTime += real;
            frameCount++;
        }
        internal static void Reset() { scaledDelta = realDelta = 0; fixedDelta = 0.02f; fixedAccumulator = 0; timeScale = 1; time = unscaledTime = 0; frameCount = 0; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, D = 100, S = 115, W = 119,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseUp = new HashSet<int>();
        static Touch[] touchList = new Touch[0];
        static string[] joysticks = new string[0];
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
        public static int touchCount => touchList.Length;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];
        public static string[] GetJoystickNames() => joysticks.ToArray();

        // ---- host and test side ----
        /// <summary>Presses (true) or releases (false) a key; down and up last one frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (held.Add(key)) down.Add(key); }
            else if (held.Remove(key)) up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed) mouseHeld.Add(button);
            else if (mouseHeld.Remove(button)) mouseUp.Add(button);
        }
        public static void SetTouches(params Touch[] t) { touchList = t ?? new Touch[0]; }
        public static void SetJoystickNames(params string[] names) { joysticks = names ?? new string[0]; }
        internal static void EndFrame() { down.Clear(); up.Clear(); mouseUp.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); mouseHeld.Clear(); touchList = new Touch[0]; joysticks = new string[0]; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>The file the preferences live in; null keeps them in memory only.</summary>
        public static string FilePath { get; set; }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (FilePath != null && File.Exists(FilePath))
                    values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
                return values;
            }
        }
        internal static void Reload() { values = null; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out int r) ? r : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = "i:" + value;
        public static void SetString(string key, string value) => Values[key] = "s:" + value;
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            if (FilePath != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Host side: what Resources.Load returns for a path.</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; }
        /// <summary>Host side: makes what a path asks for when nothing is registered under it.</summary>
        public static Func<string, Type, Object> Provider;
        internal static void Reset() => assets.Clear();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out var o) || !o)
            {
                o = Provider?.Invoke(path, systemTypeInstance);
                if (o != null) assets[path] = o;
            }
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            return (o as GameObject)?.GetComponent(systemTypeInstance);
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>();
            foreach (var go in EngineHost.SceneObjects())
                foreach (var c in go.components) if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (var a in assets.Values)
            {
                if (!a) continue;
                if (type.IsInstanceOfType(a)) list.Add(a);
                else if (a is GameObject g) list.AddRange(g.GetComponentsInChildren<Component>(true).Where(type.IsInstanceOfType));
            }
            return list.ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Unloads nothing and returns a fresh operation, unlike Unity, which frees the assets
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }
        public static int loadedLevel => EngineHost.activeScene;
        /// <summary>What the game asked to open, and whether it asked to quit.</summary>
        public static string LastOpenedURL { get; private set; }
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// Only records the address, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => LastOpenedURL = url;
        /// <summary>
        /// Only sets QuitRequested and the game keeps running, unlike a Unity player, which closes.
        /// </summary>
        public static void Quit() => QuitRequested = true;
        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer; systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; targetFrameRate = -1;
            LastOpenedURL = null; QuitRequested = false;
        }
        static Application() => Reset();
    }

    public struct Resolution { public int width { get; set; } public int height { get; set; } }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// The fullscreen argument is ignored, unlike Unity, which switches the window mode with
        /// it.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        internal static void Reset() { width = 1280; height = 720; sleepTimeout = SleepTimeout.SystemSetting; }
        static Screen() => Reset();
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; }
        public static string graphicsDeviceName { get; set; }
        public static string operatingSystem { get; set; }
        internal static void Reset() { deviceModel = "Stand-in device"; graphicsDeviceName = "Stand-in renderer"; operatingSystem = "Linux"; }
        static SystemInfo() => Reset();
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        internal static void Reset() => level = 2;
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception e) => EngineHost.Report(e);
        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            EngineHost.Log.Add(line);
            if (EngineHost.Echo) Console.WriteLine(line);
        }
    }
}
