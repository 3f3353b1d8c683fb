// Plain stand-in for the Unity engine (the player loop): what the host and the tests drive,
// the clock and the frame; lifecycle, scenes and prefabs are in the other Engine files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public static Func<string, bool> SceneBuilder;
        public static Func<string, Type, Object> PrefabProvider;
        public static Func<string, string, object[], object> AndroidHandler;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested;

        const float FrameSeconds = 1f / 30f;
        const int MaxFixedSteps = 10;

        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_advance, s_lastFrame = -1;
        internal static float s_time, s_deltaTime, s_smoothDeltaTime, s_fixedTime, s_fixedDeltaTime = 0.02f, s_timeScale = 1f, s_levelLoadTime;
        internal static int s_frameCount;
        internal static bool s_inFixed;
        internal static string s_levelName = "";

        /// <summary>
        /// Real elapsed time plus whatever Advance added, so tests can move realtimeSinceStartup
        /// forward without waiting, which Unity's clock cannot do.
        /// </summary>
        internal static float Realtime => (float)(s_clock.Elapsed.TotalSeconds + s_advance);

        public static IEnumerable<GameObject> AllObjects
        {
            get { var list = new List<GameObject>(); foreach (GameObject go in Live()) if (!IsTemplate(go)) list.Add(go); return list; }
        }

        public static void Advance(float seconds) => s_advance += seconds;

        // One frame in Unity's order: Start, FixedUpdate steps, Update, coroutines, Invoke, LateUpdate,
        // pending scene loads, then the objects destroyed during the frame.
        public static void Frame()
        {
            s_mainThread = Environment.CurrentManagedThreadId;
            s_frameCount++;
            double now = Realtime;
            float unscaled = s_lastFrame < 0 ? s_fixedDeltaTime : (float)(now - s_lastFrame);
            s_lastFrame = now;
            s_deltaTime = unscaled * s_timeScale;
            s_time += s_deltaTime;
            s_smoothDeltaTime += (s_deltaTime - s_smoothDeltaTime) * 0.2f;

            RunStarts();
            if (s_timeScale > 0f)
            {
                int steps = (int)((s_time - s_fixedTime) / s_fixedDeltaTime);
                // Unity limits catch-up through Time.maximumDeltaTime; here at most ten fixed
                // steps run in a frame, and the fixed clock jumps ahead past the rest.
                if (steps > MaxFixedSteps) { s_fixedTime = s_time - MaxFixedSteps * s_fixedDeltaTime; steps = MaxFixedSteps; }
                for (int i = 0; i < steps; i++)
                {
                    s_fixedTime += s_fixedDeltaTime;
                    s_inFixed = true;
                    Broadcast("FixedUpdate");
                    Rigidbody.Step(s_fixedDeltaTime);
                    ResumeCoroutines(true);
                    s_inFixed = false;
                }
            }
            Broadcast("Update");
            ResumeCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            RunLoads();
            RunDestroyQueue();
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        public static void RunFor(float seconds)
        {
            var sw = Stopwatch.StartNew();
            do
            {
                double start = sw.Elapsed.TotalSeconds;
                Frame();
                double wait = Math.Min(FrameSeconds - (sw.Elapsed.TotalSeconds - start), seconds - sw.Elapsed.TotalSeconds);
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            } while (sw.Elapsed.TotalSeconds < seconds);
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) if (go.m_transform.m_parent == null) DestroyGameObject(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_loads.Clear();
            s_created.Clear();
            s_defer = 0;
            s_clock.Restart();
            s_advance = 0;
            s_lastFrame = -1;
            s_time = s_deltaTime = s_smoothDeltaTime = s_fixedTime = s_levelLoadTime = 0f;
            s_fixedDeltaTime = 0.02f;
            s_timeScale = 1f;
            s_frameCount = 0;
            s_levelName = "";
            QuitRequested = false;
            Application.s_logHandler = null;
            PlayerPrefs.Forget();
        }

        // Debug output: printed through Log, then handed to the log callback the game registered.
        // As in Unity, the log callback hears only the main thread (the one that runs the frames).
        [ThreadStatic] static bool s_inLogCallback;
        static int s_mainThread = Environment.CurrentManagedThreadId;
        internal static void Write(LogType type, string text, string stackTrace)
        {
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Log ? "" : "Error: ";
            Log?.Invoke(type == LogType.Exception ? prefix + text + "\n" + stackTrace : prefix + text);
            Application.LogCallback handler = Application.s_logHandler;
            if (handler == null || s_inLogCallback || Environment.CurrentManagedThreadId != s_mainThread) return;
            s_inLogCallback = true;
            try { handler(text, stackTrace ?? "", type); }
            catch (Exception e) { Log?.Invoke("Error: " + e); }
            finally { s_inLogCallback = false; }
        }

        internal static object CallAndroid(string className, string member, object[] args) =>
            AndroidHandler?.Invoke(className, member, args);
    }
}
