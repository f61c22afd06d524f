// Stand-in for the Unity engine: Time, Input, Application, PlayerPrefs, Debug, SystemInfo, Handheld and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float _fixed;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// With no value set, this falls back to one frame at the target rate, 1/45 s by default,
        /// unlike Unity, whose default is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get { return _fixed > 0 ? _fixed : 1f / Application.targetFrameRate; } set { _fixed = value; } }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = _fixed = 0;
            frameCount = 0;
            timeScale = 1;
        }

        internal static void Advance()
        {
            frameCount++;
            // Each frame lasts exactly one target-rate step, so time and realtimeSinceStartup
            // follow the frame count rather than the wall clock, unlike Unity.
            unscaledDeltaTime = 1f / Application.targetFrameRate;
            deltaTime = unscaledDeltaTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
            time += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
    }

    public static class Input
    {
        internal static readonly Queue<Touch[]> queue = new Queue<Touch[]>();
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];

        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static Vector3 acceleration { get { return EngineHost.Acceleration; } }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        // A pressed key is down (and held) for the next frame, up the frame after.
        internal static void Advance()
        {
            _touches = queue.Count > 0 ? queue.Dequeue() ?? new Touch[0] : new Touch[0];
            _up = new HashSet<KeyCode>(_held.Except(pressed));
            _held = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            queue.Clear();
            pressed = new HashSet<KeyCode>();
            _held = new HashSet<KeyCode>();
            _up = new HashSet<KeyCode>();
            _touches = new Touch[0];
            gyro = new Gyroscope();
        }
    }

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
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// The default is 45 here, unlike Unity, where the default of -1 leaves the platform to
        /// choose the rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 45;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string persistentDataPath { get; internal set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.GetFullPath(".data");
        public static bool isEditor { get { return false; } }
        public static NetworkReachability internetReachability { get { return reachability; } }

        public static void Quit()
        {
            foreach (var mb in Engine.Behaviours())
                if (!mb.destroyed && mb.go.Live) Messages.Invoke(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    // Kept in playerprefs.json in the data folder: loaded on first use, written by Save (and Application.Quit).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                var path = FilePath;
                _values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
                return _values;
            }
        }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        internal static void Reset() { _values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object _lock = new object();
        public static event Action<LogType, string> Logged;

        static void Write(LogType type, string message)
        {
            var level = type == LogType.Log ? "Log" : type.ToString();
            lock (_lock) Console.Out.WriteLine("[" + level + "] " + message);
            var h = Logged;
            if (h != null) h(type, message);
        }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        /// <summary>
        /// The context object is ignored; Unity uses it to point the log entry at that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is always false, so gyro-dependent paths never run, unlike Unity, which reports the
        /// device.
        /// </summary>
        public static bool supportsGyroscope { get { return false; } }
    }

    public static class Handheld
    {
        /// <summary>
        /// Both calls only write a log line and show no indicator.
        /// </summary>
        public static void StartActivityIndicator() { Debug.Log("Handheld.StartActivityIndicator"); }
        public static void StopActivityIndicator() { Debug.Log("Handheld.StopActivityIndicator"); }
    }

    // The Android bridge: each call is logged; nothing answers.
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log(GetType().Name + " " + className + Args(args)); }
        static string Args(object[] args) { return "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")"; }
        void Note(string what, string name, object[] args) { Debug.Log("AndroidJava " + className + "." + what + " " + name + Args(args)); }
        public void CallStatic(string methodName, params object[] args) { Note("CallStatic", methodName, args); }
        public T GetStatic<T>(string fieldName) { Note("GetStatic", fieldName, null); return Default<T>(fieldName); }
        static T Default<T>(string name)
        {
            // A request for an object type yields a new AndroidJavaObject named after the field,
            // and any other type yields default(T); no Java field is read.
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
