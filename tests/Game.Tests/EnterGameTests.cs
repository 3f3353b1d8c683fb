// Entering the game, the login screen's language list and tips, naming the
// commander, staying connected, and the main screen, played as a player would against the server
// stand-in started in this process on free ports.
using System;
using System.Linq;
using System.Reflection;
using Host;
using Server;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the game and its own server through LoginTests.StartGameAndServer and keeps
    /// the server here, so that Dispose can stop it after the test, whether it passed or failed.
    /// </summary>
    public class EnterGameTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            // The field stays null when a test fails before its server starts, so the check keeps
            // Dispose from throwing on top of that failure.
            if (server != null) server.Stop();
        }

        // The value a bound property of what is on screen shows.
        static string Shown(string name)
        {
            // Gathers every name and value pair that the contexts of the screens on show give for
            // an empty path, and takes the first pair with the given key; First throws when no
            // screen binds that name, which fails the test.
            return Screens.OnScreen().SelectMany(r => r.Context.Show("")).First(p => p.Key == name).Value;
        }

        static bool On(UiTag tag)
        {
            // Before the home scene sets UIManager.current this gives false rather than throwing,
            // so RunUntil can poll it from the first frame.
            return UIManager.current != null && UIManager.current.currentTag == tag;
        }

        [Fact]
        public void GuestEntersTheGameAndTheHomeSceneOpensOnTheNameScreen()
        {
            server = LoginTests.StartGameAndServer();
            Assert.True(Harness.EnterGame());
            // After the guest login the loaded scene is the one named universe, and its first
            // screen carries the Login tag, since a new guest has no commander name yet.
            Assert.Equal("universe", Application.loadedLevelName);
            Assert.True(On(UiTag.Login));
            Assert.NotNull(TorleVan.ResourcesLoader.load("ship_assault"));
            // The login screen's view must be gone after the scene change, and none of its
            // handlers may stay on playerLoadedEvent where a later player load would reach a
            // destroyed view.
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoginScreen_View>());
            Assert.DoesNotContain(Client.playerLoadedEvent.GetInvocationList(), d => d.Target is LoginScreen_View);
            Assert.False(Harness.Logged("need initContents"));
            // The whole start-up must log no line that starts with Error.
            Assert.Empty(Harness.Log.Where(l => l.StartsWith("Error")));
        }

        [Fact]
        public void LanguageListAndTipsChangeTheLoginScreen()
        {
            server = LoginTests.StartGameAndServer();
            // The language list works before any login, once the platform connection is up.
            Assert.True(Harness.RunUntil(() => GameTcpClient.isConnected()));
            // Selecting entry 5 of the list must switch the language to FR and the bound icon to
            // Icon_Nationality_fr.
            Screens.Select("LanguageList", 5);
            Assert.Equal("FR", Localization.language);
            Assert.Equal("Icon_Nationality_fr", Shown("LangIcon"));
            string tip = Shown("Tips");
            // A press may land on the same tip again, so this presses up to 20 times and stops as
            // soon as the tip shown differs; the assert below fails only if all 20 presses left it
            // unchanged.
            for (int i = 0; i < 20 && Shown("Tips") == tip; i++) Screens.Press("TapChangeTips");
            Assert.NotEqual(tip, Shown("Tips"));
        }

        [Fact]
        public void NamingTheCommanderStartsTheGameOnTheMainScreen()
        {
            server = LoginTests.StartGameAndServer();
            Assert.True(Harness.EnterGame());
            // The server's record for the guest just logged in, found through LOGIN_USERID; the
            // checks on roleName, lastLogin and loadPlatform read this same object.
            PlayerState me = server.world.players[Client.LOGIN_USERID];
            Screens.Press("CheckName");
            // An empty name and a name holding a slash are both rejected with localized messages,
            // checked with no frames run between the press and the assert.
            Assert.Equal(Localization.Get("noInputAnything"), Shown("ErroMsg"));
            Screens.Type("InputName", "No/va");
            Assert.Equal(Localization.Get("IllegalCharacter"), Shown("ErroMsg"));
            Screens.Type("InputName", "Nova");
            Screens.Press("CheckName");
            // Nova is refused by the server, so the error text arrives only after frames run and
            // has to be waited for.
            Assert.True(Harness.RunUntil(() => Shown("ErroMsg").Contains("taken")));
            Screens.Type("InputName", "Orion");
            Screens.Press("CheckName");
            // A free name leads on to the main screen; this step gets up to 15 seconds.
            Assert.True(Harness.RunUntil(() => On(UiTag.MainScreen), 15));
            Assert.Equal("Orion", me.roleName);
            Assert.Equal("Orion", Shown("PlayerName"));
            // The server fills lastLogin and sets loadPlatform to 2 only after the main screen has
            // opened, so these are waited for as well.
            Assert.True(Harness.RunUntil(() => me.lastLogin != default(DateTime) && me.loadPlatform == 2));
        }

        [Fact]
        public void HeartbeatReloginAfterAServerRestartAndPushes()
        {
            server = LoginTests.StartGameAndServer();
            Assert.True(Harness.EnterGame());
            // lastPingRsp is a private float instance field of Client, read by reflection so the
            // test can see ping answers arrive without a public hook.
            FieldInfo lastPingRsp = typeof(Client).GetField("lastPingRsp", BindingFlags.NonPublic | BindingFlags.Instance);
            Client client = UnityEngine.Object.FindObjectOfType<Client>();
            float before = (float)lastPingRsp.GetValue(client);
            // The value has to grow within 8 seconds, which shows that a ping answer arrived after
            // the login.
            Assert.True(Harness.RunUntil(() => (float)lastPingRsp.GetValue(client) > before, 8));

            int reloads = Client.reloadCount;
            string me = Player.player.UserId;
            server.Stop();
            server.Start();
            // Moves the game's clock on 30 seconds at once, so timers on that clock run out
            // without real waiting while the server is back up.
            Engine.Advance(30);
            // A rise of reloadCount shows the client logged in again; the same user id and the
            // Login tag show it came back as the same guest.
            Assert.True(Harness.RunUntil(() => Client.reloadCount > reloads, 15));
            Assert.Equal(me, Player.player.UserId);
            Assert.True(On(UiTag.Login));

            server.Command("push 3002 Maintenance at noon");
            // Each text push counts as shown once its text appears anywhere in what the screens
            // show.
            Assert.True(Harness.RunUntil(() => Screens.Show("").Contains("Maintenance at noon")));
            server.Command("push 3004 A new season begins");
            Assert.True(Harness.RunUntil(() => Screens.Show("").Contains("A new season begins")));
            server.Command("push 3003 2 Please update soon");
            Assert.True(Harness.RunUntil(() => Screens.Show("").Contains("Please update soon")));
            server.Command("push 1231 http://localhost/forum help@localhost");
            server.Command("push 1233 coin=50");
            // The coin push adds 50 to the guest's 1000 to give 1050, and the mail address from
            // the 1231 push lands in Client.email.
            Assert.True(Harness.RunUntil(() => Player.player.Coin == 1050 && Client.email == "help@localhost"));
        }

        [Fact]
        public void MainScreenShowsTheReturningPlayerAndRefreshesItsRefineries()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = server.world.Player("guest-returning");
            // The server record is prepared before login: a name, so the name screen is skipped;
            // the first station set to DEFEND_HOME; mission 51 set; and the first refinery last
            // collected an hour ago.
            me.roleName = "Vega";
            me.stations[0].state = ColonizeStation.State.DEFEND_HOME;
            me.missions[51] = 1;
            me.stations[0].refineries[0].collected = DateTime.UtcNow.AddHours(-1);
            // With TMP_USER_ID set, EnterGame logs in as this guest instead of asking the server
            // for a new one.
            PlayerPrefs.SetString(Tag.TMP_USER_ID, "guest-returning");
            Assert.True(Harness.EnterGame());
            Assert.True(On(UiTag.MainScreen));
            Assert.Equal("5000", Shown("Metal"));
            Assert.Equal("True", Shown("InSafeMode"));
            Assert.Equal("True", Shown("CommanderAlert"));
            // The main orbit camera turns to the player's station within 5 seconds.
            Assert.True(Harness.RunUntil(() => TBOrbit.mainOrbit.Target == SpaceStationBehaviour.playerStation.transform, 5));

            // A minute passes, the heartbeat answered all along.
            for (int i = 0; i < 16; i++)
            {
                // Sixteen steps of 4 game seconds make 64 seconds; after each step, frames run for
                // a tenth of a real second on a condition that is never true.
                Engine.Advance(4);
                Harness.RunUntil(() => false, 0.1f);
            }
            // Building 23 of the home station is read as a refinery, and after the hour set before
            // login plus the time passed its count must reach at least 59.
            Assert.True(Harness.RunUntil(() => ((RefineBuilding)Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME).buildings[23]).ResCount >= 59));

            Screens.Press("Station");
            Assert.True(On(UiTag.SideBar));
            Screens.Press("back");
            Assert.True(On(UiTag.MainScreen));
            Screens.Press("PlayerInfo");
            Assert.True(On(UiTag.GameSetting));
        }
    }
}
