// Stand-in for the Unity engine (Unity cannot be had here): Debug, PlayerPrefs (kept in a file),
// Application, Screen, Input (fed by the host), Resources (read from the game's Resources/ folder),
// SystemInfo, QualitySettings and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; the host and tests may swap it.</summary>
        public static Action<string> Sink = Console.WriteLine;
        public static void Log(object message) => Sink?.Invoke(Convert.ToString(message));
        public static void LogWarning(object message) => Sink?.Invoke("Warning: " + message);
        public static void LogError(object message) => Sink?.Invoke("Error: " + message);
        public static void LogException(Exception e) => Sink?.Invoke("Exception: " + e);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        // Unity reads a key under the type it was written with; another type reads as the default.
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        /// <summary>
        /// Unity also writes prefs to disk when the application quits; here nothing reaches the
        /// file until Save is called.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        /// <summary>Forgets what is in memory, so the next read comes from the file again.</summary>
        public static void Reload() { values = null; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        static string dataDir;
        /// <summary>The device's data folder; the host points it at a folder of its own.</summary>
        public static string persistentDataPath
        {
            get => dataDir ??= Path.Combine(Path.GetTempPath(), "game-data");
            set => dataDir = value;
        }
        /// <summary>The app's folder, inside the device's data folder (so "../" paths stay on this device).</summary>
        public static string dataPath => Path.Combine(persistentDataPath, "Data");
        public static string streamingAssetsPath => Path.Combine(persistentDataPath, "StreamingAssets");
        /// <summary>
        /// Platform and language are fixed defaults that the host may change, not values read from
        /// the machine as in Unity.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Every URL the game opens (mail links, web pages), newest last.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Unlike Unity, no browser or mail app is started; the URL is only recorded and logged.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size that the host may set, not the real display size as in Unity.
        /// </summary>
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Keys, buttons and axes pressed for one frame; the host feeds them.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static int pressFrame = -1;
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int i) => touches[i];
        public static bool anyKeyDown => down.Count > 0 && pressFrame == Time.frameCount;
        public static bool anyKey => Now && held.Count > 0;

        /// <summary>Presses a key, button ("Circle", "Start", …) or mouse button ("mouse0") for the next frame.</summary>
        public static void Press(string name) { Clear(); held.Add(name); down.Add(name); pressFrame = Time.frameCount; }
        /// <summary>Sets an axis ("Horizontal", "Vertical", …) for the next frame.</summary>
        public static void SetAxis(string name, float value) { Clear(); axes[name] = value; pressFrame = Time.frameCount; }
        public static void Clear() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); }
        static bool Now => pressFrame == Time.frameCount;

        public static bool GetKeyDown(KeyCode key) => Now && down.Contains(key.ToString());
        public static bool GetKeyDown(string key) => Now && down.Contains(key);
        public static bool GetKey(KeyCode key) => Now && held.Contains(key.ToString());
        public static bool GetKey(string key) => Now && held.Contains(key);
        /// <summary>
        /// Nothing ever adds to up, so the Up queries always return false here, unlike Unity, which
        /// reports the frame a key or button is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => up.Contains(key.ToString());
        public static bool GetButtonDown(string button) => Now && down.Contains(button);
        public static bool GetButton(string button) => Now && held.Contains(button);
        public static bool GetButtonUp(string button) => up.Contains(button);
        public static float GetAxis(string axis) => Now && axes.TryGetValue(axis, out float v) ? v : 0f;
        /// <summary>
        /// Unity smooths GetAxis and leaves GetAxisRaw unsmoothed; here both return the value the
        /// host set.
        /// </summary>
        public static float GetAxisRaw(string axis) => GetAxis(axis);
        public static bool GetMouseButtonDown(int b) => Now && down.Contains("mouse" + b);
        public static bool GetMouseButton(int b) => Now && held.Contains("mouse" + b);
        public static bool GetMouseButtonUp(int b) => up.Contains("mouse" + b);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings, not read from the device as in Unity.
        /// </summary>
        public static string operatingSystem => "Android OS 10 / API-29";
        public static string deviceModel => "StandIn Device";
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef";
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int asyncUploadTimeSlice { get; set; }
    }

    public partial class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; content = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        public string text => content;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset => result;
    }

    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The game's Resources/ folder; found above the program's folder unless set.</summary>
        public static string Root
        {
            get
            {
                if (root != null) return root;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.sln")))
                        return root = Path.Combine(d.FullName, "Resources");
                return root = Path.Combine(AppContext.BaseDirectory, "Resources");
            }
            set => root = value;
        }

        /// <summary>Holds an asset built in code (a prefab the host builds) under its Resources path.</summary>
        public static void Register(string path, Object asset) { (asset as GameObject)?.MakeAsset(); registered[path] = asset; }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
            return file == null ? null : FromFile(file, type);
        }

        internal static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] bytes = File.ReadAllBytes(file);
            if (type == typeof(Sprite)) return Sprite.Placeholder(name, bytes);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(name, bytes);
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(U2D.SpriteAtlas)) return new U2D.SpriteAtlas(name, System.Text.Encoding.UTF8.GetString(bytes));
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(name, bytes);
            // Other types, prefabs among them, are never read from files here and give null; for
            // them only assets passed to Register are found.
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { T one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => FromFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once, so the request is complete on return, where Unity loads over later
            // frames.
            var r = new ResourceRequest { result = Load(path, type) };
            r.Complete();
            return r;
        }
        /// <summary>
        /// Frees nothing and completes at once, unlike Unity, which unloads assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        /// <summary>
        /// Only the one-type form exists here; Unity also takes two or three types.
        /// </summary>
        public RequireComponent(Type t) { types = new[] { t }; }
    }
}
