// Starts the game as the host does (scene 0, the frame loop) against a fresh engine, PlayerPrefs and
// player, and runs frames until a condition holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Harness
    {
        public static readonly List<string> Log = new List<string>();

        public static Settings NewSettings()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return new Settings { persistentDataPath = dir, frameMillis = 5 };
        }

        // Resets the engine and the player, applies the saved preferences, then starts scene 0.
        public static Settings Start(Settings s = null, Dictionary<string, string> prefs = null)
        {
            s = s ?? NewSettings();
            Engine.Reset();
            Player.player = null;
            lock (Log) Log.Clear();
            Engine.Log = line => { lock (Log) Log.Add(line); };
            Engine.PersistentDataPath = Path.GetFullPath(s.persistentDataPath);
            if (prefs != null) foreach (var kv in prefs) PlayerPrefs.SetString(kv.Key, kv.Value);
            App.Start(s);
            return s;
        }

        public static bool RunUntil(Func<bool> done, float seconds = 10)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                App.Frame();
                if (done()) return true;
                Thread.Sleep(5);
            }
            return done();
        }

        public static bool Logged(string text)
        {
            lock (Log) return Log.Any(l => l.Contains(text));
        }
    }
}
