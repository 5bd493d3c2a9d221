// Stands in for Unity's platform services (UnityEngine): Time, Screen, Input, Application, Debug, PlayerPrefs, attributes and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;
        public static int frameCount => Engine.frame;
    }

    public static class Screen
    {
        /// <summary>
        /// These fixed sizes stay in force unless code in this assembly sets them, whereas Unity
        /// reports the real screen size.
        /// </summary>
        public static int width { get; internal set; } = 768;
        public static int height { get; internal set; } = 1136;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static bool s_held, s_down, s_up;
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Touches are simulated from the left mouse button: one while it is held or on its release
        /// frame. In Unity the mouse never counts as a touch.
        /// </summary>
        public static int touchCount => s_held || s_up ? 1 : 0;
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);

        internal static void EndFrame()
        {
            s_down = false;
            s_up = false;
            s_keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_held = false;
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        public static RuntimePlatform platform => Host.Platform;
        /// <summary>
        /// Always true here; in Unity it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Host.DataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static string persistentDataPath => Directory.CreateDirectory(Host.PersistentDataPath).FullName;

        [Obsolete("Use SceneManager.GetActiveScene().name")]
        public static string loadedLevelName => Engine.activeScene;

        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);

        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            Host.Logs.Add(line);
            if (Host.Echo) Console.WriteLine(line);
        }
    }

    /// <summary>Kept in memory; Save writes them to a file under persistentDataPath, read back at the first use.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in a JSON file rather than Unity's per-platform store. The file is written
        /// only by Save, while Unity also saves when the application quits.
        /// </summary>
        static Dictionary<string, string> s_values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        static string Get(string key, char kind) => Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v != null ? int.Parse(v) : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, 'f'); return v != null ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Values[key] = "i:" + value;
        public static void SetFloat(string key, float value) => Values[key] = "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s:" + value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reset()
        {
            s_values = new Dictionary<string, string>();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    /// <summary>A Java object on the Android side; its static fields are the values the host set.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public T GetStatic<T>(string fieldName) =>
            Host.AndroidStatics.TryGetValue(m_className + "." + fieldName, out var v) ? (T)v : default;

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    [Serializable]
    public class AnimationCurve
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Draws nothing; Unity draws the wire cube in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
