// Plain stand-in for the Unity engine (the player): Application, Time, Screen and Debug.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback s_logHandler;
        public static void RegisterLogCallback(LogCallback handler) { s_logHandler = handler; }

        /// <summary>
        /// Always reports Android, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => Engine.SystemLanguage;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
        public static string dataPath => Path.GetDirectoryName(Path.GetFullPath(Engine.ResourcesPath).TrimEnd('/', '\\'));
        public static string loadedLevelName => Engine.s_levelName;

        public static AsyncOperation LoadLevelAsync(string levelName) => Engine.QueueLoad(levelName, false);
        public static void LoadLevel(string name) => Engine.QueueLoad(name, true);
        /// <summary>
        /// Only logs the address; no browser opens.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>
        /// Sets a flag for the host to read instead of ending the process.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public sealed class Time
    {
        public static float time => Engine.s_inFixed ? Engine.s_fixedTime : Engine.s_time;
        public static float deltaTime => Engine.s_inFixed ? Engine.s_fixedDeltaTime : Engine.s_deltaTime;
        public static float smoothDeltaTime => Engine.s_smoothDeltaTime;
        public static float fixedTime => Engine.s_fixedTime;
        public static float fixedDeltaTime { get => Engine.s_fixedDeltaTime; set => Engine.s_fixedDeltaTime = Math.Max(value, 0.0001f); }
        public static float timeScale { get => Engine.s_timeScale; set => Engine.s_timeScale = Math.Max(value, 0f); }
        public static float realtimeSinceStartup => Engine.Realtime;
        public static float timeSinceLevelLoad => time - Engine.s_levelLoadTime;
        public static int frameCount => Engine.s_frameCount;
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 pixels and never changes.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Debug
    {
        /// <summary>
        /// Unlike Unity, plain logs pass an empty stack trace to the log callback.
        /// </summary>
        public static void Log(object message) => Engine.Write(LogType.Log, Text(message), "");
        public static void LogWarning(object message) => Engine.Write(LogType.Warning, Text(message), new StackTrace(1).ToString());
        public static void LogError(object message) => Engine.Write(LogType.Error, Text(message), new StackTrace(1).ToString());
        public static void LogException(Exception exception) =>
            Engine.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
