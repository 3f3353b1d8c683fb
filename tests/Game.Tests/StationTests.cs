// The missions, the status and side bars, the builder robots, the colony
// ship's launch, and building, upgrading, finishing and cancelling the station's buildings, played from
// the main screen against the server stand-in started in this process.
using System;
using System.Linq;
using Host;
using Server;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StationTests : IDisposable
    {
        /// <summary>
        /// Null until a test starts the server, so Dispose only calls Stop when one was started.
        /// </summary>
        ServerHost server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        // The returning player, set up by the server before the login, on the main screen.
        PlayerState Enter(Action<PlayerState> setUp = null)
        {
            // setUp runs on the server's record after the server starts but before the client logs
            // in, so the client's first view already carries those changes.
            server = LoginTests.StartGameAndServer();
            PlayerState me = server.world.Player("guest-returning");
            if (setUp != null) setUp(me);
            Harness.EnterMainScreen(server);
            // The server-side record is returned so a test can change it later, for example
            // setting coin to 0, and make the server disagree with what the client shows.
            return me;
        }

        static bool On(UiTag tag)
        {
            // Reads the current tag at once without running the loop; tests wrap it in Until where
            // a server answer has to come first.
            return UIManager.current.currentTag == tag;
        }

        static bool Until(Func<bool> done)
        {
            // The same wait as Harness.RunUntil with a limit of 10. Tests assert its result, so a
            // condition that never holds fails the test.
            return Harness.RunUntil(done, 10);
        }

        // Game time passes in steps, the heartbeat answered all along.
        static void Pass(float seconds)
        {
            // Time goes in whole steps of 4, rounded up: Pass(64) is 16 steps, Pass(124) is 31,
            // Pass(604) is 152 steps or 608 seconds, and Pass(1) is still one 4-second step.
            for (float t = 0; t < seconds; t += 4)
            {
                Engine.Advance(4);
                // The predicate never holds, so this always runs for the full 0.05 and gives the
                // client time to handle messages between steps.
                Harness.RunUntil(() => false, 0.05f);
            }
        }

        static void Upgrading(PlayerState me, byte type, int remain)
        {
            // Puts an upgrade with remain left on the server's record for that building type.
            // Tests that want it over move its end to now.
            me.buildings[type].upgrade = new Countdown(remain, 120);
            // Counts the upgrade's builder robot as busy. This is why the SCV label reads 1/2
            // while the upgrade runs and 0/2 once it ends.
            me.scvCount++;
        }

        // The dock on its slot, once the hologram shown while choosing is gone.
        static bool Docked()
        {
            // Requiring exactly one bld_colonize clone, rather than any, keeps the wait going
            // while a second copy is still in the scene.
            return Player.player.Buildings.ContainsKey(80) && Engine.AllObjects.Count(o => o.name == "bld_colonize(Clone)") == 1;
        }

        static bool Visible(string slot)
        {
            return Screens.Find(slot).GetComponent<DUIAdapter>().IsVisiable;
        }

        [Fact]
        public void StatusBarShowsExpAndRefillsEnergyFromTheCommandCentre()
        {
            PlayerState me = Enter(p => p.energy = 90);
            Assert.Equal("90", Harness.Shown("Energy"));
            // After this push the client must show level 2 and exp 100, both at the same time.
            server.Command("push 1049 100");
            Assert.True(Until(() => Harness.Shown("PlayerLevel") == "2" && Player.player.Exp == 100));
            // Sixteen 4-second steps raise the shown energy from 90 to 95.
            Pass(64);
            Assert.True(Until(() => Harness.Shown("Energy") == "95"));
            // The resource shortcut lands on store tab index 3, the same tab the energy shortcut
            // opens.
            Screens.Press("openRes");
            Assert.True(On(UiTag.Store));
            Assert.Equal(3, Store_Model.CurrentIndex);
        }

        // Once the command centre is upgraded, energy refills up to the new level's cap at its rate (the
        // minute since the last refill is long over).
        [Fact]
        public void EnergyRefillsUpToTheUpgradedCentresCap()
        {
            PlayerState me = Enter(p => Upgrading(p, 1, 60));
            // Only the server's end moves to now. The client's timer still has 60 left, and
            // Pass(64) runs past it, so both sides agree the upgrade is over.
            me.buildings[1].upgrade.end = DateTime.UtcNow;
            Pass(64);
            Assert.True(Until(() => Player.player.Buildings[1].Level == 2 && Harness.Shown("Energy") == "120"));
            server.Command("push 1233 energy=-10");
            Assert.True(Until(() => Harness.Shown("Energy") == "116"));
        }

        [Fact]
        public void SideBarBuildsOnAnEmptySlotFocusesABuildingFinishesItsUpgradeAndEntersIt()
        {
            // Crystal storage, type 6, is mid-upgrade with 100 left, so the side bar has something
            // to finish for coins.
            PlayerState me = Enter(p => Upgrading(p, 6, 100));
            Screens.Press("Station");
            Assert.True(On(UiTag.SideBar));
            SideBar_Model bar = (SideBar_Model)UnityEngine.Object.FindObjectOfType<SideBar_View>().GetComponent<NguiRootContext>().Context;
            // The row is found by building type 80, the empty dock slot, not by a fixed index;
            // selecting it points the camera orbit at base_80.
            Screens.Select("BuildingList", bar.BuildingList.Items.FindIndex(b => b.bldType == 80));
            Assert.Equal("base_80", TBOrbit.mainOrbit.Target.name);
            // The first Build on the side bar only switches to the Base screen; the second Build,
            // on that screen, starts the dock.
            Screens.Press("Build");
            Assert.True(On(UiTag.Base));
            Screens.Press("Build");
            Assert.True(Until(Docked));
            Screens.Press("Station");
            // The type-6 row is looked up again by type once the dock exists, instead of assuming
            // its index.
            int row = bar.BuildingList.Items.FindIndex(b => b.bldType == 6);
            Screens.Select("BuildingList", row);
            Assert.Equal("bld_store_crystal(Clone)", TBOrbit.mainOrbit.Target.name);
            // finishNow is pressed only after the row shows a price above 0.
            Assert.True(Until(() => bar.BuildingList.GetItem(row).BuildCost > 0));
            Screens.Press("BuildingList." + row + ".finishNow");
            // The server must report sid 602, the client level 2, and coins must have dropped
            // below 1000. The next line then checks that the client's coin count equals the
            // server's.
            Assert.True(Until(() => me.buildings[6].sid == 602 && Player.player.Buildings[6].Level == 2 && Player.player.Coin < 1000));
            Assert.Equal(me.coin, Player.player.Coin);
            Screens.Press("Enter");
            Assert.True(On(UiTag.Building));
        }

        [Fact]
        public void CoinsBuyTheMetalAnUpgradeLacks()
        {
            // The upgrade costs 1000 metal, as the next test shows, so 600 leaves a shortfall of
            // 400. That is the amount whose coin price the dialog must show.
            PlayerState me = Enter(p => { p.levelSid = 2; p.metal = 600; });
            Screens.Tap("bld_center(Clone)");
            // The first Upgrade press shows the upgrade's details; the second one, lacking metal,
            // opens the buy dialog.
            Screens.Press("Upgrade");
            Screens.Press("Upgrade");
            Assert.Contains(GameContents.getResCost(400).ToString(), Harness.Shown("Msg"));
            Screens.Press("rightButton");
            Assert.True(Until(() => Player.player.Metal == 1000 && me.metal == 1000));
            Assert.Equal(1000 - GameContents.getResCost(400), Player.player.Coin);
            Screens.Press("Upgrade");
            // A third press starts the upgrade and spends all 1000 metal, leaving 0.
            Assert.True(Until(() => me.buildings[1].upgrade != null && Player.player.Metal == 0));
        }

        // The server knows the coins are gone: it refuses and the client takes its count.
        [Fact]
        public void CoinsForResourcesAreRefusedWithoutTheCoins()
        {
            PlayerState me = Enter(p => { p.levelSid = 2; p.metal = 600; });
            Screens.Tap("bld_center(Clone)");
            Screens.Press("Upgrade");
            Screens.Press("Upgrade");
            // Coins are taken away only on the server, after the dialog is open but before it is
            // confirmed.
            me.coin = 0;
            Screens.Press("rightButton");
            // The client takes the server's 0 and shows the refusal. Metal stays at 600 on both
            // sides.
            Assert.True(Until(() => Player.player.Coin == 0 && Screens.Show("").Contains("Not enough coins.")));
            Assert.Equal(600, Player.player.Metal);
            Assert.Equal(600, me.metal);
        }

        [Fact]
        public void BuilderRobotIsBoughtAndTheBusyOnesListed()
        {
            // 2000 coins and one busy robot. The purchase then shows 1/3 and leaves 1000, so the
            // robot costs 1000.
            PlayerState me = Enter(p => { p.coin = 2000; Upgrading(p, 6, 100); });
            Screens.Press("addScv");
            Screens.Press("rightButton");
            Assert.True(Until(() => Harness.Shown("SCV") == "1/3" && me.scvMaxCount == 3));
            Assert.Equal(1000, Player.player.Coin);
            Screens.Press("openScvList");
            Assert.True(Until(() => Harness.Shown("ScvList") == "1"));
            Assert.Contains("Info = Crystal Storage", Screens.Show("ScvList.0"));
        }

        // A new commander's colony ship launches after the welcome and becomes the home station.
        [Fact]
        public void ColonyShipLaunchesAfterTheWelcome()
        {
            server = LoginTests.StartGameAndServer();
            Assert.True(Harness.EnterGame());
            // This commander is created during the test, so its record is read by the login user
            // id instead of through Enter.
            PlayerState me = server.world.players[TorleVan.Net.Client.LOGIN_USERID];
            Screens.Type("InputName", "Lyra");
            Screens.Press("CheckName");
            Assert.True(Harness.RunUntil(() => On(UiTag.MainScreen), 15));
            // At most 40 calls of Pass(1), each one 4-second step, so up to 160 game seconds; the
            // loop stops as soon as the server's first station reaches DEFEND_HOME.
            for (int i = 0; i < 40 && me.stations[0].state != ColonizeStation.State.DEFEND_HOME; i++) Pass(1);
            Assert.Equal(ColonizeStation.State.DEFEND_HOME, me.stations[0].state);
            Assert.True(Until(() => Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) != null));
            Assert.Equal(1, me.missions[51]);
            Assert.True(Until(() => Player.player.Missions[51].State == Mission.MissionState.finished));
        }

        static int Row(short sid)
        {
            // The Mission screen must be open. FindIndex gives -1 when no row has that sid, which
            // tests use to check that a mission is gone.
            Mission_Model model = (Mission_Model)UnityEngine.Object.FindObjectOfType<Mission_View>().GetComponent<NguiRootContext>().Context;
            return model.MissionList.Items.FindIndex(m => m.mission.sid == sid);
        }

        // The mission screen: an unfinished mission is refused, a finished one pays and opens the
        // next, whose progress the server pushes, and a side mission is replaced by another.
        [Fact]
        public void MissionAwardIsClaimedProgressPushedAndSideMissionReplaced()
        {
            // Adds mission 305 with progress 0, so it shows but its goal is not reached.
            PlayerState me = Enter(p => p.missions[305] = 0);
            Screens.Press("Mission");
            Assert.True(On(UiTag.Mission));
            // The list shows 2 rows: the added 305 and mission 51.
            Assert.Equal("2", Harness.Shown("MissionList"));
            Screens.Press("MissionList." + Row(305) + ".getAward");
            Assert.True(Until(() => Screens.Show("").Contains("Goal not reached yet.")));
            Screens.Press("MissionList." + Row(51) + ".getAward");
            // Claiming 51 gives 10 coins and 500 metal and opens 101. Then 51 leaves the list and
            // the server's coins match.
            Assert.True(Until(() => Row(101) >= 0 && Player.player.Coin == 1010 && Player.player.Metal == 5500));
            Assert.Equal(-1, Row(51));
            Assert.Equal(1010, me.coin);

            // Progress for mission 101 is pushed as 1, which the row then shows as 1/1.
            server.Command("push 1089 101=1");
            Assert.True(Until(() => Screens.Show("MissionList." + Row(101)).Contains("Count = 1/1")));
            // Replacing side mission 305 must put 307 in its place.
            Screens.Press("MissionList." + Row(305) + ".Replace");
            Assert.True(Until(() => Row(307) >= 0 && Row(305) < 0));
        }

        [Fact]
        public void UpgradeTwiceOnTheBuildingScreenStartsTheUpgrade()
        {
            PlayerState me = Enter(p => p.levelSid = 2);
            Screens.Tap("bld_center(Clone)");
            Assert.True(On(UiTag.Building));
            Screens.Press("Upgrade");
            // The first press only shows the upgrade: target level 2 and a cost of 1000 metal.
            Assert.Equal("2", Harness.Shown("UpNow"));
            Assert.Equal("1000", Harness.Shown("ResCost"));
            Screens.Press("Upgrade");
            // The second press starts the upgrade. Metal goes from 5000 to 4000, one robot becomes
            // busy, and the server's upgrade has 60 in all.
            Assert.True(Until(() => Player.player.Buildings[1].UpgradeEvent != null && Harness.Shown("SCV") == "1/2"));
            Assert.Equal(4000, Player.player.Metal);
            Assert.Equal(60, me.buildings[1].upgrade.all);
        }

        // The server knows the metal is gone: it refuses, and nothing starts.
        [Fact]
        public void UpgradeRefusedByTheServerShowsWhy()
        {
            PlayerState me = Enter(p => p.levelSid = 2);
            Screens.Tap("bld_center(Clone)");
            Screens.Press("Upgrade");
            // Metal is taken away only on the server, between the two presses.
            me.metal = 0;
            Screens.Press("Upgrade");
            Assert.True(Until(() => Screens.Show("").Contains("Not enough metal.")));
            Assert.Null(me.buildings[1].upgrade);
            Assert.Null(Player.player.Buildings[1].UpgradeEvent);
            // Nothing started on either side, and no robot became busy.
            Assert.Equal(0, me.scvCount);
        }

        [Fact]
        public void EmptySlotBuildsTheColonyDock()
        {
            PlayerState me = Enter();
            Screens.Tap("base_80");
            Assert.True(On(UiTag.Base));
            Assert.Equal("Colony Dock", Harness.Shown("Name"));
            Screens.Press("Build");
            Assert.True(Until(Docked));
            // The dock counts as a first build on both sides. Metal drops from 5000 to 4500, so it
            // costs 500.
            Assert.True(Player.player.Buildings[80].UpgradeEvent.isBorn);
            Assert.True(me.buildings[80].isBorn);
            Assert.Equal(4500, me.metal);
            Assert.True(On(UiTag.MainScreen));
        }

        // The command centre's upgrade ends on the client's timer (3009/3 -> 1016): level 2, its exp,
        // its robot back, and the slots level 2 unlocks show.
        [Fact]
        public void CommandCentreUpgradeEndsOnItsTimerAndUnlocksBases()
        {
            PlayerState me = Enter(p => Upgrading(p, 1, 60));
            // At level 1 the slot base_71 is hidden.
            Assert.False(Visible("base_71"));
            me.buildings[1].upgrade.end = DateTime.UtcNow;
            Pass(64);
            // The finished upgrade brings level 2 and exp 50. The server's sid moves from 101 to
            // 102 and the robot is freed.
            Assert.True(Until(() => Player.player.Buildings[1].Level == 2 && Player.player.Exp == 50));
            Assert.Equal(102, me.buildings[1].sid);
            Assert.Equal("0/2", Harness.Shown("SCV"));
            Assert.True(Until(() => Visible("base_71")));
        }

        // A client clock ahead of the server's gets the buildings as they are: the upgrade runs on.
        [Fact]
        public void TimerEndTooEarlyKeepsTheUpgradeRunning()
        {
            PlayerState me = Enter(p => Upgrading(p, 1, 600));
            // 608 seconds pass on the client, beyond the 600 on its timer, while the server's end
            // is left untouched.
            Pass(604);
            Assert.True(Until(() => Player.player.Buildings[1].UpgradeEvent != null && Player.player.Buildings[1].UpgradeEvent.RemainTime > 0));
            // The server keeps sid 101 and the client stays at level 1, with time still left on
            // the upgrade.
            Assert.Equal(101, me.buildings[1].sid);
            Assert.Equal(1, Player.player.Buildings[1].Level);
        }

        [Fact]
        public void ColonyRefineryUpgradeStartsAndEndsOnItsTimer()
        {
            // Sid 102 puts the command centre at level 2, as the timer test shows.
            PlayerState me = Enter(p => p.buildings[1].sid = 102);
            Screens.Tap("HomePlanet");
            Assert.True(Until(() => On(UiTag.ColonizeShip)));
            Screens.Press("structures");
            Screens.Select("BuildingList", 0);
            // Opens the first structure in the colony ship's list, the refinery checked below.
            Screens.Press("Enter");
            Screens.Press("Upgrade");
            Screens.Press("Upgrade");
            RefineryState r = me.stations[0].refineries[0];
            // Starting the refinery's upgrade takes metal from 5000 to 3500.
            Assert.True(Until(() => r.upgrade != null && Player.player.Metal == 3500));
            r.upgrade.end = DateTime.UtcNow;
            // Thirty-one steps of 4 seconds end the client's timer after the server's end was
            // moved to now.
            Pass(124);
            // The client's station is found by the server's uid, and its building of type 23 must
            // read level 2.
            Assert.True(Until(() => r.sid == 2302 && Player.player.getColonizeStationByUID(me.stations[0].uid).buildings[23].Level == 2));
            Screens.Press("Enter");
            Assert.True(On(UiTag.RefineBuilding));
        }

        // The second shipyard, still being built, finished for coins: its pipeline comes with it (1032).
        [Fact]
        public void FinishNowPaysCoinsForTheRest()
        {
            PlayerState me = Enter(p =>
            {
                p.buildings[1].sid = 102;
                // Slot 71 gets a built second shipyard at level 1 for the upgrade that follows.
                p.buildings[71] = new BuildingState { sid = 7101, isBorn = true };
                Upgrading(p, 71, 100);
            });
            Screens.Tap("bld_shipyard2(Clone)");
            Assert.True(Until(() => Harness.Shown("MineCost") != "0"));
            // The price shown is read before pressing, so the coin check compares against what the
            // player saw.
            int cost = int.Parse(Harness.Shown("MineCost"));
            Screens.Press("FinishNow");
            Assert.True(Until(() => Player.player.Buildings[71].UpgradeEvent == null && Player.player.Pipelines.ContainsKey(71)));
            Assert.Null(me.buildings[71].upgrade);
            Assert.Equal(1000 - cost, Player.player.Coin);
            Assert.Equal(me.coin, Player.player.Coin);
        }

        // The server knows the coins are gone: the upgrade goes on, and the client gets it back.
        [Fact]
        public void FinishNowWithoutTheCoinsKeepsTheUpgrade()
        {
            PlayerState me = Enter(p => Upgrading(p, 7, 100));
            Screens.Tap("bld_store_metal(Clone)");
            // Coins are taken away only on the server, after the building screen is open.
            me.coin = 0;
            Screens.Press("FinishNow");
            Assert.True(Until(() => Player.player.Coin == 0 && Player.player.Buildings[7].UpgradeEvent != null));
            // The server keeps sid 701 and the client stays at level 1, its upgrade still running.
            Assert.Equal(701, me.buildings[7].sid);
            Assert.Equal(1, Player.player.Buildings[7].Level);
        }

        // Cancelling a first build gives the metal back, and the empty slot returns.
        [Fact]
        public void CancelGivesTheCostBackAndTheSlotReturns()
        {
            PlayerState me = Enter();
            Screens.Tap("base_80");
            Screens.Press("Build");
            Assert.True(Until(Docked));
            Screens.Tap("bld_colonize(Clone)");
            Screens.Press("CancelUpgrade");
            // Cancelling asks for confirmation first.
            Screens.Press("rightButton");
            Assert.True(Until(() => Screens.Find("base_80") != null && Screens.Find("bld_colonize(Clone)") == null));
            Assert.False(Player.player.Buildings.ContainsKey(80));
            Assert.False(me.buildings.ContainsKey(80));
            // The 500 metal spent on the dock comes back, restoring 5000, and its robot is freed.
            Assert.Equal(5000, Player.player.Metal);
            Assert.Equal("0/2", Harness.Shown("SCV"));
            Assert.True(Visible("base_80"));
        }

        [Fact]
        public void EachBuildingOpensItsOwnScreen()
        {
            // A dock at sid 8001 puts bld_colonize in the scene for the last pair below.
            Enter(p => p.buildings[80] = new BuildingState { sid = 8001 });
            GameObject mainHud = Engine.AllObjects.First(o => o.GetComponent<DynMainScene_View>() != null);
            // Taps wait until the main HUD is the current dynamic UI.
            Assert.True(Until(() => DUIManager.current.currentUI == mainHud));
            // Each pair is a building's clone name and the screen its Enter opens.
            foreach ((string building, UiTag screen) in new[] { ("bld_center", UiTag.CommandCenter), ("bld_hangar", UiTag.hangar),
                ("bld_tech", UiTag.Tech), ("bld_stargate", UiTag.Formation), ("bld_shipyard", UiTag.Shipyard), ("bld_flagship", UiTag.AmmoFactory),
                ("bld_store_crystal", UiTag.Storage), ("bld_turret", UiTag.TurretFactory), ("bld_colonize", UiTag.ShipEdit) })
            {
                Screens.Tap(building + "(Clone)");
                Assert.True(On(UiTag.Building));
                Screens.Press("Enter");
                // The building name is passed as the failure message, so a failing pair names
                // itself.
                Assert.True(On(screen), building);
                // The main HUD is hidden while a building's screen is open; back closes that
                // screen before the next building is tapped.
                Assert.False(mainHud.activeSelf);
                Screens.Press("back");
            }
        }

        [Fact]
        public void ServerPushesReplaceThePlayersState()
        {
            PlayerState me = Enter();
            me.scvMaxCount = 4;
            // Each server-side change is followed by a push, and the client must copy the new
            // value.
            server.Command("push 1088");
            Assert.True(Until(() => Harness.Shown("SCV") == "0/4"));
            me.ships[3].count = 25;
            server.Command("push 1047");
            Assert.True(Until(() => Player.player.Ships[3].Count == 25));
            me.stations[0].skinSid = 822;
            me.skins.Add(822);
            server.Command("push 1230");
            Assert.True(Until(() => Player.player.SkinOwned.Count == 3));
            me.fleets.Clear();
            server.Command("push 1048");
            Assert.True(Until(() => Player.player.Fleets.Count == 0));
            me.ammoList.Clear();
            server.Command("push 1062");
            Assert.True(Until(() => Player.player.AmmoList.Count == 0));
            me.stations[0].defenders.Add(new Defender { uid = 7, type = 3, position = new Vector3(10, 0, 0) });
            server.Command("push 1050 " + me.stations[0].uid);
            server.Command("push 1032 0");
            // The waypoint and station pushes arrive with no colony ship view open; half a second
            // later no error may have been logged.
            Harness.RunUntil(() => false, 0.5f);
            Assert.False(Harness.Logged("Error"));
            Screens.Tap("HomePlanet");
            Assert.True(Until(() => ColonizeShipBehaviour.current != null));
            // With the home planet open, the same push must give its station one fleet.
            server.Command("push 1050 " + me.stations[0].uid);
            Assert.True(Until(() => ColonizeShipBehaviour.current.colonizeStation.fleets.Count == 1));
        }

        // The metal store at its top level: its info rows, then its own screen with the capacities.
        [Fact]
        public void StorageAtItsTopLevelShowsItsCapacities()
        {
            Enter(p => p.buildings[7].sid = 702);
            Screens.Tap("bld_store_metal(Clone)");
            Screens.Press("Upgrade");
            // At this level the upgrade view lists one property row.
            Assert.Equal("1", Harness.Shown("Propertys"));
            Screens.Press("Enter");
            Assert.True(On(UiTag.Storage));
            Assert.Equal("10000", Harness.Shown("MetalCap"));
            Assert.Equal("Metal Storage", Harness.Shown("StorageName"));
        }
    }
}
