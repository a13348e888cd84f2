// Stand-in for Unity's UnityEngine runtime services: Debug, Application, Screen, Time, SystemInfo,
// PlayerPrefs, Random, AndroidJavaObject (the Android device) and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    /// <summary>
    /// Every message goes to Application.logMessageReceived; nothing is printed here.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);

        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Log);

        public static void LogError(object message) => Write(message, LogType.Error);

        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Error);

        public static void LogException(Exception exception)
        {
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            Application.Raise(message == null ? "Null" : message.ToString(), "", type);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        /// <summary>
        /// -1 until a script sets it; the start runs its frames at this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The game runs as its Android build.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// The frame clock, advanced by Host.RunFrame.
    /// </summary>
    public static class Time
    {
        public static float time => (float)Host.Clock;

        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Phone";

        public static string deviceUniqueIdentifier => "00000000-0000-0000-0000-5354414e4449";
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown,
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class Random
    {
    }

    /// <summary>
    /// A key/value store of ints and strings. Memory only while FilePath is null; once FilePath is set, the
    /// store is that file's content and every change is saved to it.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private static string _filePath;

        /// <summary>
        /// Setting it replaces the store with the file's content (empty when the file is missing or the path
        /// is null).
        /// </summary>
        public static string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                Values.Clear();
                if (value == null || !File.Exists(value))
                {
                    return;
                }
                using var document = JsonDocument.Parse(File.ReadAllText(value));
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.Number)
                    {
                        Values[property.Name] = property.Value.GetInt32();
                    }
                    else if (property.Value.ValueKind == JsonValueKind.String)
                    {
                        Values[property.Name] = property.Value.GetString();
                    }
                }
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var value) && value is int number ? number : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            if (_filePath == null)
            {
                return;
            }
            var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            var ordered = Values.OrderBy(pair => pair.Key, StringComparer.Ordinal).ToDictionary(pair => pair.Key, pair => pair.Value);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(ordered, options));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
    }

    /// <summary>
    /// The Android side of the device: each call is reported through Debug.Log, e.g.
    /// "AndroidJavaObject com.x.Y.joinQQGroup(123)", and returns the default value.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Report(methodName, args);
            return default;
        }

        public void Call(string methodName, params object[] args)
        {
            Report(methodName, args);
        }

        public void Dispose()
        {
        }

        private void Report(string methodName, object[] args)
        {
            var list = string.Join(", ", (args ?? Array.Empty<object>()).Select(a => a == null ? "null" : a.ToString()));
            Debug.Log("AndroidJavaObject " + _className + "." + methodName + "(" + list + ")");
        }
    }
}
