// Starts the game as the host does (scene 0, the frame loop) against a fresh engine, PlayerPrefs and
// player, and runs frames until a condition holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
            ResetLogin();
            ResetGame();
            lock (Log) Log.Clear();
            Engine.Log = line => { lock (Log) Log.Add(line); };
            Engine.PersistentDataPath = Path.GetFullPath(s.persistentDataPath);
            if (prefs != null) foreach (var kv in prefs) PlayerPrefs.SetString(kv.Key, kv.Value);
            App.Start(s);
            return s;
        }

        // What the login path keeps in statics across scenes, as a fresh start has it.
        static void ResetLogin()
        {
            TorleVan.Net.GameTcpClient.DisConect();
            TorleVan.Net.Client.LOGIN_USERID = string.Empty;
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(LoginScreen_View).GetField("getServer", f).SetValue(null, false);
            typeof(LoginScreen_View).GetField("fastServerIP", f).SetValue(null, null);
            typeof(LoginScreen_View).GetField("fastServerPort", f).SetValue(null, null);
            typeof(LoginScreen_View).GetField("fastServerPingTime", f).SetValue(null, float.MaxValue);
        }

        // What the home scene leaves in statics: the listeners of the scenes gone (the whole
        // process would have ended with them), the prefabs cached, the login report count.
        static void ResetGame()
        {
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(TorleVan.Net.GameTcpClient).GetField("onReciveData", f).SetValue(null, null);
            TorleVan.Net.Client.playerLoadedEvent = null;
            foreach (string cache in new[] { "prefabs", "pool" })
                ((System.Collections.IDictionary)typeof(TorleVan.ResourcesLoader).GetField(cache, f).GetValue(null)).Clear();
            Login_View.LOGIN_COUNT = 0;
            BGMManager.bgmMap.Clear();
            SampleFactory.buildingSample = new SampleContext<Building>();
            SampleFactory.techSample = new SampleContext<Tech>();
        }

        // Logs in as a guest (a new one, or the one saved in TMP_USER_ID) and waits for the home
        // scene's first screen.
        public static bool EnterGame()
        {
            RunUntil(() => TorleVan.Net.GameTcpClient.isConnected());
            Screens.Press("TouristLogin");
            RunUntil(() => PlayerPrefs.GetString(Tag.TMP_USER_ID) != "");
            Screens.Press("LoginTmpUser");
            return RunUntil(() => TorleVan.UI.UIManager.current != null && TorleVan.UI.UIManager.current.currentTag != TorleVan.UI.UiTag.None, 30);
        }

        // Logs in as a returning guest whose commander is named and whose home station is set, up to
        // the main screen; gives the server's state of that player.
        public static Server.PlayerState EnterMainScreen(Server.ServerHost server, string id = "guest-returning")
        {
            Server.PlayerState me = server.world.Player(id);
            me.roleName = "Vega";
            me.stations[0].state = ColonizeStation.State.DEFEND_HOME;
            me.missions[51] = 1;
            PlayerPrefs.SetString(Tag.TMP_USER_ID, id);
            Assert.True(EnterGame());
            Assert.Equal(TorleVan.UI.UiTag.MainScreen, TorleVan.UI.UIManager.current.currentTag);
            return me;
        }

        // The value a bound property of what is on screen shows.
        public static string Shown(string name)
        {
            return Screens.OnScreen().SelectMany(r => r.Context.Show("")).First(p => p.Key == name).Value;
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
