// Stands in for the Unity player: points the engine stand-in at the host's scenes, prefabs and Android
// activity, runs frames, and carries out the typed commands (tap, press, type, show, wait, quit; drag, pinch,
// click, look, load, select, tapat, drop in TouchScreen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class App
    {
        /// <summary>
        /// Shared state for the host loop: settings is assigned by Start and later read by Wait for
        /// frameMillis, so calling Wait before Start fails on a null settings.
        /// </summary>
        public static Settings settings;
        /// <summary>
        /// Locked because Post may be called from other threads; Frame empties it once per frame.
        /// </summary>
        static readonly Queue<Action> posted = new Queue<Action>();

        public static void Start(Settings s)
        {
            settings = s;
            string baseDir = AppContext.BaseDirectory;
            // An empty setting falls back to a folder beside the executable, for example ""
            // becomes BaseDirectory/Resources.
            Engine.ResourcesPath = s.resourcesPath != "" ? s.resourcesPath : Path.Combine(baseDir, "Resources");
            Engine.StreamingAssetsPath = s.streamingAssetsPath != "" ? s.streamingAssetsPath : Path.Combine(baseDir, "StreamingAssets");
            // A relative path is resolved against the current directory; CreateDirectory does
            // nothing if the folder already exists.
            Engine.PersistentDataPath = Path.GetFullPath(s.persistentDataPath);
            Directory.CreateDirectory(Engine.PersistentDataPath);
            // Enum.Parse is case-sensitive and throws on a name that is not a SystemLanguage
            // member.
            Engine.SystemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), s.systemLanguage);
            TalkingManager.Account = s.accountId + "," + s.accountName;
            // The scene, prefab and Android hooks are set before LoadFirstScene, because building
            // "boot" may already need them.
            Engine.SceneBuilder = Scenes.Build;
            Engine.PrefabProvider = Prefabs.Get;
            Engine.AndroidHandler = Activity.Call;
            Engine.LoadFirstScene("boot");
        }

        // Runs an action at the start of the next frame, as a message from the platform would arrive.
        public static void Post(Action a)
        {
            lock (posted) posted.Enqueue(a);
        }

        public static void Frame()
        {
            Action[] todo;
            // Copies and clears under the lock, then runs the actions outside it, so an action
            // that posts again is queued for the next Frame rather than this one.
            lock (posted) { todo = posted.ToArray(); posted.Clear(); }
            foreach (Action a in todo) a();
            Engine.Frame();
        }

        public static void Wait(float seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            // The do-while always runs at least one frame, even for zero or negative seconds;
            // "wait 0.1" with frameMillis 20 runs about five frames.
            do { Frame(); System.Threading.Thread.Sleep(settings.frameMillis); } while (DateTime.UtcNow < end);
        }

        // One typed command; false for quit.
        public static bool Run(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) return true;
            // At most three parts keep a typed text whole: "type user.name John Smith" gives
            // "type", "user.name", "John Smith".
            string[] parts = line.Split(new[] { ' ' }, 3);
            string cmd = parts[0];
            try
            {
                switch (cmd)
                {
                    case "quit": return false;
                    // The invariant culture makes "0.5" parse the same under any locale; a missing
                    // argument throws and is reported by the catch below.
                    case "wait": Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    // Takes the rest of the line after "tap ", so object names with spaces still
                    // match.
                    case "tap": Print(Screens.Tap(line.Substring(4).Trim())); break;
                    case "press": Print(Screens.Press(parts[1])); break;
                    case "type": Print(Screens.Type(parts[1], parts.Length > 2 ? parts[2] : "")); break;
                    case "show": Print(Screens.Show(parts.Length > 1 ? parts[1] : "")); break;
                    case "drag": case "pinch": case "click": case "look": case "load": case "select": case "slide": case "tapat": case "drop": Print(TouchScreen.Run(cmd, line.Substring(cmd.Length).Trim())); break;
                    default: Print("commands: tap <object>, press <path>, type <path> <text>, show [<path>], drag <dx> <dy>, pinch <delta>, click <object>, look <object>[:<Component>], load <scene>, select <list> <index>, tapat <object> <x> <y> <z>, drop <item> <surface>, wait <seconds>, quit"); break;
                }
            }
            catch (Exception e)
            {
                // Any failing command prints one line and Run still returns true, so the input
                // loop keeps going.
                Print("! " + e.GetType().Name + ": " + e.Message);
            }
            return true;
        }

        public static void Print(string s)
        {
            // Null or empty results, such as a successful Tap, print nothing.
            if (!string.IsNullOrEmpty(s)) Engine.Log(s);
        }
    }
}
