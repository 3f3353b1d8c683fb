// The shipyard, ship tech, evolve, the flagship factory and the formations,
// played as a player would against the server stand-in started in this process on free ports.
using System;
using System.Linq;
using System.Reflection;
using Host;
using Server;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the game and its own server, then logs in as the prepared returning guest
    /// through Harness.EnterMainScreen; queue 70 and ships 3 and 4 are the ids the server's world
    /// gives them.
    /// </summary>
    public class ShipTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            // The server is null when a test fails before starting it, so the check keeps Dispose
            // from throwing.
            if (server != null) server.Stop();
        }

        static bool On(UiTag tag)
        {
            return UIManager.current != null && UIManager.current.currentTag == tag;
        }

        // Taps a building of the station and enters its own screen.
        static void Enter(string prefab, UiTag tag)
        {
            // The assert expects null back from Tap; the tapped building must then put the
            // Building tag on screen before Enter is pressed, and its own screen gets 3 seconds to
            // open.
            Assert.Null(Screens.Tap(prefab + "(Clone)"));
            Assert.True(On(UiTag.Building));
            Screens.Press("Enter");
            Assert.True(Harness.RunUntil(() => On(tag), 3));
        }

        // What the ship screens keep in statics from an earlier start of the scene (a new process has none).
        public ShipTests()
        {
            // xUnit makes a new instance for every test, so this runs before each one and clears
            // the ship screens' statics, so that no test starts with the selections of the one
            // before.
            ShipFactory_Model.lastSelected = null;
            AmmoFactory_Model.ShowAmmoInfo = false;
            FormationBehaviour.current = null; FormationBehaviour.lastSelect = null;
            Evolve_Model.selectShip = null; Evolve_Model.selectTurret = null; Evolve_Model.selectColonize = null; Evolve_Model.sendUpButton = null;
            // OnSelectionChange is a private instance event field on ShipFactory_Model.buttons;
            // setting it to null by reflection drops every handler that screens from earlier tests
            // left on it.
            typeof(EZData.Collection).GetField("OnSelectionChange", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ShipFactory_Model.buttons, null);
        }

        // Player records read so far (each logs its colony station).
        static int Records()
        {
            // Harness.Start clears the log, so the count covers only the current test; a rise
            // shows the client read the player record again.
            lock (Harness.Log) return Harness.Log.Count(l => l.StartsWith("ColonizeStation bytesRead"));
        }

        // Lets seconds pass on the game's clock, a few at a time, the heartbeat answered all along.
        static void Pass(float seconds)
        {
            // Steps the game clock in slices of at most 4 seconds: Pass(11) advances 4, 4, then 3
            // and stops once seconds drops below zero, and Pass(91) takes 23 steps.
            for (; seconds > 0; seconds -= 4)
            {
                Engine.Advance(Math.Min(4, seconds));
                // After each slice, frames run for 0.05 real seconds on a condition that never
                // holds, so that replies from the server are handled between jumps.
                Harness.RunUntil(() => false, 0.05f);
            }
        }

        static bool Warned(string text)
        {
            // Gives a warning from the server up to 3 seconds to appear anywhere in what the
            // screens show.
            return Harness.RunUntil(() => Screens.Show("").Contains(text), 3);
        }

        [Fact]
        public void ShipyardBrowsesSwitchesFactoryAndQueuesABuild()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_shipyard", UiTag.Shipyard);
            Screens.Press("buttons.1");
            Assert.Equal("Fighter", Harness.Shown("ShipName"));
            // Show gives a name=value line, so the part after the last = is the lock flag of
            // button 1.
            Assert.Equal("True", Screens.Show("buttons.1.IsLock").Split('=').Last().Trim());
            Screens.Press("shipyadTwo");
            Assert.True(Warned(Localization.Get("SideBar_no_bld")));
            Screens.Press("buttons.0");
            Screens.Press("Produce");
            Assert.True(Harness.RunUntil(() => Harness.Shown("Buildbuttons") == "1"));
            // Queuing one of ship 0 costs 50 metal, 5000 to 4950, fills one queue button, raises
            // the cap label from the 10 ships held to 11 of 20, and gives the server's queue 70 an
            // entry with a count of 1.
            Assert.Equal(4950, Player.player.Metal);
            Assert.Equal("11/20", Harness.Shown("ShipCapLabel"));
            Assert.Equal(1, me.Queue(70).entries[0].count);
        }

        [Fact]
        public void ACancelledShipIsRefundedAndTheQueueFinishesForCoins()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_shipyard", UiTag.Shipyard);
            for (int i = 0; i < 3; i++) Screens.Press("Produce");
            // Three presses go into one entry at 50 metal each, 5000 to 4850; pressing that
            // entry's button cancels one and returns its 50, leaving 4900 and a server count of 2.
            Assert.True(Harness.RunUntil(() => Harness.Shown("Buildbuttons") == "1" && Player.player.Metal == 4850));
            Screens.Press("Buildbuttons.0");
            Assert.True(Harness.RunUntil(() => Player.player.Metal == 4900));
            Assert.Equal(2, me.Queue(70).entries[0].count);

            // With no coin on the server, FinishNow is refused with not_enough_ucoin and the
            // client's coin stays 0.
            me.coin = 0;
            Screens.Press("FinishNow");
            Assert.True(Warned(Localization.Get("not_enough_ucoin")));
            Assert.Equal(0, Player.player.Coin);
            me.coin = 1000;
            // Coin is set on both sides so that client and server agree before the second try.
            Player.player.Coin = 1000;
            Screens.Press("FinishNow");
            Assert.True(Harness.RunUntil(() => Player.player.Ships[3].Count == 12));
            Assert.Equal("0", Harness.Shown("Buildbuttons"));
            // Finishing at once adds the two queued ships to the 10 held, 12 in all, empties the
            // queue on both sides and spends coin, after which the client's coin equals the
            // server's.
            Assert.True(Player.player.Coin < 1000 && Player.player.Coin == me.coin);
            Assert.Empty(me.Queue(70).entries);
        }

        [Fact]
        public void AQueuedShipCompletesOnItsTimerAndNotBefore()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_shipyard", UiTag.Shipyard);
            Screens.Press("Produce");
            Assert.True(Harness.RunUntil(() => Player.player.Pipelines[70].buildbuttons.Count == 1));
            // The client's clock runs ahead of the server's: the ship is not due, the record comes back.
            int reads = Records();
            // The server's queue start stays where it was, so its reply leaves the ship queued,
            // and the reread record still shows 10 on both sides.
            Pass(11);
            Assert.True(Harness.RunUntil(() => Records() > reads && Player.player.Pipelines[70].buildbuttons.Count == 1 && Player.player.Ships[3].Count == 10, 5));
            Assert.Equal(10, me.ships[3].count);
            // Moving the server's queue start 11 seconds back makes the ship due there too, so the
            // next 11 seconds finish it on both sides and empty the queue.
            me.Queue(70).headStart = me.Queue(70).headStart.AddSeconds(-11);
            Pass(11);
            Assert.True(Harness.RunUntil(() => me.ships[3].count == 11 && Player.player.Ships[3].Count == 11));
            Assert.True(Harness.RunUntil(() => Harness.Shown("Buildbuttons") == "0"));
            Assert.Empty(me.Queue(70).entries);
        }

        [Fact]
        public void ShipTechIsResearchedFinishedForCoinsAndEndsOnItsTimer()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState pre = server.world.Player("guest-returning");
            // The shipyard, building 70, gets sid 7002 on the record for guest-returning before
            // login; that is the id EnterMainScreen logs in with by default.
            pre.buildings[70].sid = 7002;
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_shipyard", UiTag.Shipyard);
            Screens.Press("UpgradeShip");
            // Starting the research for ship 3 costs 500 metal, 5000 to 4500, and ScvCount shows 1
            // while it runs.
            Assert.True(Harness.RunUntil(() => Harness.Shown("InUpgrade") == "True" && Player.player.Metal == 4500));
            Assert.Equal(1, Player.player.ScvCount);
            Screens.Press("FinishUpgrade");
            // FinishUpgrade ends it at once: ship 3 becomes sid 302, ScvCount goes back to 0, the
            // coins agree on both sides, the server stores tech 1002, and the upgrade button is
            // hidden.
            Assert.True(Harness.RunUntil(() => Player.player.Ships[3].sid == 302 && Player.player.ScvCount == 0));
            Assert.Equal(me.coin, Player.player.Coin);
            Assert.Equal(1002, me.shipTechs[3]);
            Assert.Equal("False", Harness.Shown("IsShowUpgrade"));

            Screens.Press("buttons.1");
            Screens.Press("UpgradeShip");
            // The research for ship 4 must be held on both sides before the clock is moved.
            Assert.True(Harness.RunUntil(() => me.research.ContainsKey(4) && Player.player.TechUpgradeEvents.ContainsKey(4)));
            // The client's timer ends first and offers the research again: the server refuses it and the metal comes back.
            Pass(91);
            Assert.True(Harness.RunUntil(() => Harness.Shown("InUpgrade") == "False" && Player.player.TechUpgradeEvents.ContainsKey(4)));
            // The metal is read before the refused press so the check can show that the refund
            // leaves it unchanged.
            int metal = Player.player.Metal;
            Screens.Press("UpgradeShip");
            Assert.True(Warned("The research is under way."));
            Assert.Equal(metal, Player.player.Metal);
            // Pulling the server's end to now lets the next 91 seconds finish the research, so
            // ship 4 becomes sid 402 on both sides with tech 1004.
            me.research[4].time.end = DateTime.UtcNow;
            Pass(91);
            Assert.True(Harness.RunUntil(() => Player.player.Ships[4].sid == 402 && me.ships[4].sid == 402));
            Assert.Equal(1004, Player.player.ShipTechs[4].sid);
        }

        [Fact]
        public void EvolveRaisesAShipATurretAndAStationAbilityForMerit()
        {
            server = LoginTests.StartGameAndServer();
            // The shipyard is put in the middle of an upgrade on the server before login, so its
            // end can be pulled to now later in the test.
            server.world.Player("guest-returning").buildings[70].upgrade = new Countdown(60, 120);
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_tech", UiTag.Tech);
            Assert.Equal("2", Harness.Shown("AbilityList"));
            Screens.Press("AbilityList.1.UpAbility");
            Assert.True(Warned("The ability is locked."));
            Screens.Press("AbilityList.0.UpAbility");
            // Every raise in this test lowers merit by 100, giving 400, then 300, then 200; this
            // one takes ability 1 of ship 3 to level 2.
            Assert.True(Harness.RunUntil(() => Player.player.CorpsMerit == 400 && Player.player.Ships[3].getAbility(1).level == 2));
            // The server keeps the abilities of ship 3 as a list of short ids, which here holds
            // only 12.
            Assert.Equal(new short[] { 12 }, me.ships[3].abilities);
            // A shipyard finishing its upgrade rebuilds the ability list; the points still add up its levels.
            me.buildings[70].upgrade.end = DateTime.UtcNow;
            // Pulling the upgrade end to now and passing 64 seconds brings the shipyard to level
            // 2, after which TotalPoints reads 3 of 10.
            Pass(64);
            Assert.True(Harness.RunUntil(() => Player.player.Buildings[70].Level == 2));
            Assert.Equal("3/10", Harness.Shown("TotalPoints"));

            Screens.Press("switchTurretTech");
            Screens.Press("AbilityList.0.UpAbility");
            Assert.True(Harness.RunUntil(() => Player.player.CorpsMerit == 300 && Player.player.Forts[1].getAbility(1).level == 2));

            Screens.Press("switchColonizeTech");
            // Merit is set on the server only: at 50 the raise is refused with not_enough_merit,
            // and at 300 it goes through and the client shows 200.
            me.corpsMerit = 50;
            Screens.Press("AbilityList.0.UpAbility");
            Assert.True(Warned(Localization.Get("not_enough_merit")));
            me.corpsMerit = 300;
            Screens.Press("AbilityList.0.UpAbility");
            Assert.True(Harness.RunUntil(() => Player.player.CorpsMerit == 200));
            // The station ability raised is the first of sids 17 or 19 the station holds; its
            // sample gives the type to look up on the client's first colony station.
            Ability raised = (Ability)SampleFactory.abilitySample.get(me.stations[0].abilities.Find(sid => sid == 17 || sid == 19));
            Assert.Equal(2, Player.player.ColonizeStationList[0].getAbility(raised.type).level);
        }

        [Fact]
        public void TheFlagshipChosenIsTheOneFlown()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_flagship", UiTag.AmmoFactory);
            Assert.Equal("Vanguard", Harness.Shown("FlagshipName"));
            // Toggle reads True only for the flagship in use; selectFlagship makes Bastion, type
            // 2, the one used on the server, and going back to Vanguard shows it out of use.
            Assert.Equal("True", Harness.Shown("Toggle"));
            Screens.Press("NextShip");
            Assert.Equal("Bastion", Harness.Shown("FlagshipName"));
            Assert.Equal("False", Harness.Shown("Toggle"));
            Screens.Press("selectFlagship");
            Assert.True(Harness.RunUntil(() => me.useFlagShipType == 2));
            Assert.Equal("True", Harness.Shown("Toggle"));
            Assert.Equal("Icon_flagship_02", Harness.Shown("UseStarShipIcon"));
            Screens.Press("PrevShip");
            Assert.Equal("Vanguard", Harness.Shown("FlagshipName"));
            Assert.Equal("False", Harness.Shown("Toggle"));
        }

        [Fact]
        public void AmmoIsLoadedUnloadedAndMade()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_flagship", UiTag.AmmoFactory);
            Screens.Press("buttons.0");
            // Loading ammo 0 fills a second slot for 100 metal, 5000 to 4900, and another Produce
            // is then refused because the flagship's ammo is full.
            Assert.True(Harness.RunUntil(() => Harness.Shown("Buildbuttons") == "2" && Player.player.Metal == 4900));
            Screens.Press("Produce");
            Assert.True(Warned(Localization.Get("flagship_ammo_full")));
            Screens.Press("Buildbuttons.1.Remove");
            // Removing the round not yet made gives the 100 back, and the server holds one round.
            Assert.True(Harness.RunUntil(() => Harness.Shown("Buildbuttons") == "1" && Player.player.Metal == 5000));
            Assert.Single(me.ammoList);

            Screens.Press("Produce");
            Assert.True(Harness.RunUntil(() => me.ammoBuilds.Count == 1 && Player.player.AmmoList.Count == 2));
            // The new round stays in the server's build list until its end is pulled to now and 31
            // seconds pass; once made, its removal is refused and the metal stays 4900.
            me.ammoBuilds.Values.First().end = DateTime.UtcNow;
            Pass(31);
            Assert.True(Harness.RunUntil(() => me.ammoBuilds.Count == 0));
            Screens.Press("Buildbuttons.1.Remove");
            Assert.True(Warned("The round is already made."));
            Assert.Equal(2, Player.player.AmmoList.Count);
            Assert.Equal(4900, Player.player.Metal);
        }

        [Fact]
        public void AmmoAndFlagshipTechsMoveUpAtOnce()
        {
            server = LoginTests.StartGameAndServer();
            // The flagship building gets sid 5102 on the server before login.
            server.world.Player("guest-returning").buildings[Building.BLD_FLAGSHIP].sid = 5102;
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_flagship", UiTag.AmmoFactory);
            Screens.Press("showUpgradeAmmo");
            Screens.Press("buttons.0");
            Assert.Equal("800", Harness.Shown("AmmoUpCost"));
            Screens.Press("UpgradeAmmo");
            // The ammo upgrade costs the 800 shown, 5000 to 4200, takes ammo 1 to sid 32 at once,
            // and the cost then reads 0.
            Assert.True(Harness.RunUntil(() => Player.player.Ammos[1].sid == 32 && Player.player.Metal == 4200));
            Assert.Equal("0", Harness.Shown("AmmoUpCost"));
            Assert.Equal(32, me.ammos[1]);
            Screens.Press("UpFlagShip");
            // The flagship upgrade costs 2000, 4200 to 2200, and a second try is refused at the
            // top level.
            Assert.True(Harness.RunUntil(() => Player.player.FlagShips[1].sid == 202 && Player.player.Metal == 2200));
            Assert.Equal("2", Harness.Shown("FlagshipLevel"));
            Screens.Press("UpFlagShip");
            Assert.True(Warned("The tech is at its top level."));
        }

        [Fact]
        public void AFlagshipRepairIsFinishedForCoinsOrEndsOnItsTimer()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_flagship", UiTag.AmmoFactory);
            // The push starts a repair, so the flagship shows as in repair and not ready.
            server.Command("push 1080 600");
            Assert.True(Harness.RunUntil(() => Harness.Shown("InRepair") == "True" && Harness.Shown("IsReady") == "False"));
            Screens.Press("FinishRepair");
            // FinishRepair spends coins, leaving less than 1000 and the same amount on both sides,
            // and clears the server's repairs.
            Assert.True(Harness.RunUntil(() => me.repairs.Count == 0 && Player.player.Coin == me.coin && me.coin < 1000));
            Assert.Equal("True", Harness.Shown("IsReady"));

            server.Command("push 1080 30");
            Assert.True(Harness.RunUntil(() => Harness.Shown("IsReady") == "False"));
            // A second repair is left to run out instead: its end is pulled to now and 31 seconds
            // pass.
            me.repairs[1].end = DateTime.UtcNow;
            Pass(31);
            Assert.True(Harness.RunUntil(() => me.repairs.Count == 0 && Harness.Shown("IsReady") == "True"));
        }

        [Fact]
        public void AnEditedFleetIsSavedWhenTheScreenCloses()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_stargate", UiTag.Formation);
            Screens.Press("downLayer");
            Screens.Press("downLayer");
            // Two downLayer presses bring the orbit to layer_0, the layer where the ships are
            // dragged.
            Assert.Equal("layer_0", TBOrbit.mainOrbit.Target.name);
            // Going by the checks, a slot name reads as the last two indices of units: 001 is
            // [0,0,1], 002 is [0,0,2], and 011 is [0,1,1].
            Assert.Equal("dragged 001/ship_assault(Clone) onto 002", TouchScreen.Run("drop", "001/ship_assault(Clone) 002"));
            Formation f = Player.player.Fleets[0];
            Assert.Equal(3, f.units[0, 0, 2].ShipSid);
            Assert.Equal(0, f.units[0, 0, 1].ShipSid);
            Screens.Tap("011/ship_assault(Clone)");
            Screens.Press("removeUnit");
            Assert.Equal(0, f.units[0, 1, 1].ShipSid);
            Screens.Type("FleetName", "Alpha");
            Screens.Press("back");
            // The fleet is sent only when back closes the screen; the server then holds the new
            // name and the same units, with [0,2,1] still holding ship 3.
            Assert.True(Harness.RunUntil(() => me.fleets[0].name == "Alpha"));
            Assert.Equal(new byte[] { 3, 0, 0, 3 }, new[] { me.fleets[0].units[0, 0, 2].ShipSid, me.fleets[0].units[0, 0, 1].ShipSid, me.fleets[0].units[0, 1, 1].ShipSid, me.fleets[0].units[0, 2, 1].ShipSid });
            Assert.Equal(11, me.ships[3].count);

            Enter("bld_stargate", UiTag.Formation);
            Screens.Press("downLayer");
            Screens.Press("downLayer");
            Screens.Press("clearAll");
            Screens.Type("FleetName", "A name far too long for a fleet");
            Screens.Press("back");
            // Clearing all and a name that is too long go out on closing; the server refuses them,
            // and the client keeps Alpha and its 2 units, with the server count of ship 3 still
            // 11.
            Assert.True(Warned("The fleet name is too long."));
            Assert.Equal("Alpha", Player.player.Fleets[0].name);
            Assert.Equal(2, Player.player.Fleets[0].getUnitCount());
            Assert.Equal(11, me.ships[3].count);
        }

        [Fact]
        public void AFleetTakesItsShipTypeFromTheHangarOrBuysItsMissingShips()
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_stargate", UiTag.Formation);
            Screens.Press("ShowSelectShipBox");
            Screens.Press("formationButtons.1");
            // Choosing ship 4 for the fleet empties its slots and raises the hangar's ship 3 to
            // 13.
            Assert.True(Harness.RunUntil(() => Player.player.Ships[3].Count == 13 && Player.player.Fleets[0].useShipType == 4));
            Assert.Equal(0, Player.player.Fleets[0].getUnitCount());
            Screens.Press("formationButtons.0");
            // Choosing ship 3 again fills 10 slots from the hangar, so 13 drops to 3 on both
            // sides.
            Assert.True(Harness.RunUntil(() => Player.player.Ships[3].Count == 3 && Player.player.Fleets[0].getUnitCount() == 10));
            Assert.Equal(3, me.ships[3].count);

            Screens.Press("downLayer");
            Screens.Press("downLayer");
            Screens.Press("clearAll");
            Screens.Press("BuyShipNow");
            // After clearAll, BuyShipNow fills 9 slots and spends 400 metal, 5000 to 4600, and
            // coin, which agrees on both sides, leaving the server with 12 of ship 3.
            Assert.True(Harness.RunUntil(() => Player.player.Metal == 4600 && Player.player.Fleets[0].getUnitCount() == 9));
            Assert.Equal(12, me.ships[3].count);
            Assert.True(Player.player.Coin < 1000 && Player.player.Coin == me.coin);
        }

        [Fact]
        public void AFleetQueuesItsMissingShipsOnAShipyardNotOpened()
        {
            server = LoginTests.StartGameAndServer();
            server.world.Player("guest-returning").ships[3].count = 0;
            PlayerState me = Harness.EnterMainScreen(server);
            Enter("bld_stargate", UiTag.Formation);
            // With no ship 3 held, the fleet needs 7.
            Assert.Equal("7", Harness.Shown("NeedShipCount"));
            Screens.Press("ProduceNeedShips");
            // ProduceNeedShips queues all 7 as one entry on queue 70 without the shipyard being
            // opened, at 350 metal, 5000 to 4650.
            Assert.True(Harness.RunUntil(() => Player.player.Pipelines[70].buildbuttons.Count == 1 && Player.player.Metal == 4650));
            Assert.Equal(7, Player.player.Pipelines[70].buildbuttons[0].BuildCount);
            Assert.Equal(7, me.Queue(70).entries[0].count);
        }
    }
}
