// The colony station screen, the colonize-ship editor, skins, turrets, the
// defence layout and the refinery, played as a player would against the server stand-in started in
// this process on free ports.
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
    public class ColonyTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        static bool On(UiTag tag)
        {
            return UIManager.current != null && UIManager.current.currentTag == tag;
        }

        static string Banner()
        {
            Banner_View banner = Engine.AllObjects.Select(o => o.GetComponent<Banner_View>()).First(v => v != null);
            return ((Banner_Model)banner.GetComponent<NguiRootContext>().Context).Text ?? "";
        }

        static ColonizeStation Ship()
        {
            return ColonizeShipBehaviour.current.colonizeStation;
        }

        // A returning commander on the main screen; prepare changes the server's state of the player first.
        PlayerState Home(Action<PlayerState> prepare = null)
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = server.world.Player("guest-returning");
            if (prepare != null) prepare(me);
            return Harness.EnterMainScreen(server);
        }

        // Taps the home planet: the colony station screen around the defending colony ship.
        static void OpenColony()
        {
            Assert.Null(Screens.Tap("HomePlanet"));
            Assert.True(On(UiTag.ColonizeShip));
            Harness.RunUntil(() => false, 0.2f);
        }

        // Time passes on the client (the server's countdowns are moved by hand), the heartbeat
        // answered all along.
        static void Pass(float seconds)
        {
            for (float t = 0; t < seconds; t += 4)
            {
                Engine.Advance(4);
                Harness.RunUntil(() => false, 0.05f);
            }
            Harness.RunUntil(() => false, 0.5f);
        }

        static void Confirm()
        {
            Assert.StartsWith("pressed", Screens.Press("rightButton"));
        }

        // The colony station shows the defending ship; switching makes the new player's other
        // colony ship (the second type) defend and the screen shows it, and switching back the first.
        [Fact]
        public void SwitchingTheDefendingColonyShip()
        {
            PlayerState me = Home(p => p.stations[0].sid = 812);
            StationState first = me.stations[0], second = me.stations[1];
            OpenColony();
            Assert.Equal("LV-2", Harness.Shown("ShipLevel"));
            Screens.Press("ChangeNext");
            Assert.True(Harness.RunUntil(() => ColonizeShipBehaviour.current != null && Ship().uid == second.uid));
            Assert.Equal(ColonizeStation.State.DEFEND_HOME, second.state);
            Assert.Equal(ColonizeStation.State.FREE, first.state);
            Assert.Equal(ColonizeStation.State.DEFEND_HOME, Ship().state);
            Assert.Equal("LV-1", Harness.Shown("ShipLevel"));
            Assert.Equal("Frontier Ship", Harness.Shown("ColonizeShipName"));

            Screens.Press("ChangePre");
            Assert.True(Harness.RunUntil(() => ColonizeShipBehaviour.current != null && Ship().uid == first.uid));
            Assert.Equal(ColonizeStation.State.DEFEND_HOME, first.state);
            Assert.Equal("LV-2", Harness.Shown("ShipLevel"));
            Assert.Equal("Colony Ship", Harness.Shown("ColonizeShipName"));
        }

        // The colonize-ship editor upgrades the ship, cancels (the crystal comes back and no timer
        // is left to end it), upgrades again and finishes it now for coins.
        [Fact]
        public void ColonizeShipUpgradeCancelAndFinishNow()
        {
            PlayerState me = Home(p => p.buildings[Building.BLD_COMMAND_CENTER].sid = 102);
            OpenColony();
            Screens.Press("ShipEdit");
            Assert.True(On(UiTag.ShipEdit));
            Screens.Press("Upgrade");
            Screens.Press("RealUpgrade");
            Assert.True(Harness.RunUntil(() => Ship().colonizeUpgradeEvent != null));
            Assert.Equal(4000, Player.player.Crystal);
            Assert.Equal(1, Player.player.ScvCount);

            Screens.Press("CancelUp");
            Confirm();
            Assert.True(Harness.RunUntil(() => Player.player.Crystal == 5000));
            Assert.Null(me.stations[0].upgrade);
            Assert.Equal(0, Player.player.ScvCount);

            Screens.Press("Upgrade");
            Screens.Press("RealUpgrade");
            Assert.True(Harness.RunUntil(() => Ship().colonizeUpgradeEvent != null && Harness.Shown("CoinCost") != "0", 3));
            int cost = int.Parse(Harness.Shown("CoinCost"));
            Screens.Press("UpFinish");
            Confirm();
            Assert.True(Harness.RunUntil(() => Ship().sid == 812));
            Assert.Equal(1000 - cost, Player.player.Coin);
            Assert.Equal("LV-2", Harness.Shown("ShipLevel"));

            // Neither the cancelled nor the finished upgrade's timer ends it once more.
            Pass(130);
            Assert.DoesNotContain("upgrade", Banner());
        }

        // The upgrade's timer runs out on the client, which tells the server (3009/21 -> 1077).
        [Fact]
        public void ColonizeShipUpgradeEndsOnItsTimer()
        {
            PlayerState me = Home(p => p.buildings[Building.BLD_COMMAND_CENTER].sid = 102);
            OpenColony();
            Screens.Press("ShipEdit");
            Screens.Press("Upgrade");
            Screens.Press("RealUpgrade");
            Assert.True(Harness.RunUntil(() => me.stations[0].upgrade != null));
            me.stations[0].upgrade.end = DateTime.UtcNow;
            Pass(121);
            Assert.True(Harness.RunUntil(() => Ship().sid == 812));
            Assert.Equal(812, me.stations[0].sid);
            Assert.Equal(0, Player.player.ScvCount);
        }

        // An upgrade whose time ran out before the editor was opened: the ship, shown again, is no
        // longer upgrading.
        [Fact]
        public void ColonizeShipUpgradeOverAtLoginIsNoLongerInProgress()
        {
            PlayerState me = Home(p => { p.stations[0].upgrade = new Countdown(0, 120); p.scvCount = 1; });
            Assert.True(Harness.RunUntil(() => me.stations[0].upgrade == null));
            OpenColony();
            Screens.Press("ChangeNext");
            Assert.True(Harness.RunUntil(() => ColonizeShipBehaviour.current != null && Ship().uid == me.stations[1].uid));
            Screens.Press("ChangePre");
            Assert.True(Harness.RunUntil(() => ColonizeShipBehaviour.current != null && Ship().uid == me.stations[0].uid));
            Assert.Null(Ship().colonizeUpgradeEvent);
            Screens.Press("ShipEdit");
            Assert.Equal("False", Harness.Shown("InUpgrade"));
        }
        // The skins: the sale list (3018/17), buying one for coins (3018/16), which then is put on
        // the ship (3012/21), and putting the standard hull back on.
        [Fact]
        public void SkinsAreListedBoughtAndApplied()
        {
            PlayerState me = Home();
            OpenColony();
            Screens.Press("ShipEdit");
            Harness.RunUntil(() => false, 0.5f);
            Screens.Press("ShowSkins");
            Assert.Equal(new short[] { 821, 822 }, ShipEditModel().SkinList.Items.Select(b => b.skin.sid));
            Screens.Select("SkinList", 1);
            Assert.True(ShipEditModel().SkinList.GetItem(1).ShowPop);
            Screens.Press("SkinList.1.buySkin");
            Assert.True(Harness.RunUntil(() => me.stations[0].skinSid == 822 && Ship().skinSid == 822));
            Assert.Equal(800, Player.player.Coin);
            Assert.Contains((short)822, me.skins);
            Assert.False(ShipEditModel().SkinList.GetItem(1).InSale);

            Screens.Select("SkinList", 0);
            Assert.True(Harness.RunUntil(() => me.stations[0].skinSid == 821 && Ship().skinSid == 821));
        }

        static ShipEdit_Model ShipEditModel()
        {
            return (ShipEdit_Model)UnityEngine.Object.FindObjectOfType<ShipEdit_View>().GetComponent<NguiRootContext>().Context;
        }

        // In the turret factory's setup mode the turret held is dragged onto base 1 (3012/1 ->
        // 1037), then the base is tapped to take it back (3012/2 -> 1036); the editor lists what the
        // ship carries and which bases are locked.
        [Fact]
        public void TurretIsInstalledByDragAndDropAndRemoved()
        {
            PlayerState me = Home();
            int turret = me.fortList[0].uid;
            OpenColony();
            Screens.Press("ShipEdit");
            Screens.Press("Factory");
            Assert.True(On(UiTag.TurretFactory));
            Harness.RunUntil(() => false, 0.3f);
            Assert.Equal("dropped turretGrid/0 TurretFactory/1", TouchScreen.Run("drop", "turretGrid/0 TurretFactory/1"));
            Assert.True(Harness.RunUntil(() => me.stations[0].turrets.ContainsKey(1) && Player.player.FortList.Count == 0));
            Assert.Equal(turret, Ship().forts[1].uid);
            Assert.Equal("1/3", Harness.Shown("PopInfo"));

            Screens.Press("back");
            Assert.True(On(UiTag.ShipEdit));
            Assert.Equal(1, ShipEditModel().InstallTurrets.Count);
            Assert.Equal(new[] { false, false, true }, ShipEditModel().UnlockBases.Items.Select(b => b.LockTag));

            Screens.Press("Factory");
            Assert.Null(TouchScreen.Run("click", "TurretFactory/1"));
            Assert.True(Harness.RunUntil(() => me.stations[0].turrets.Count == 0 && me.fortList.Count == 1));
            Assert.Empty(Ship().forts);
            Assert.Equal(turret, Player.player.FortList[0].uid);
        }

        // A turret being built and one being upgraded come with the player; their timers end on
        // the client, which asks the server for the turrets (3009/12 -> 1039, 3009/13 -> 1043).
        [Fact]
        public void TurretBuildAndUpgradeTimersEnd()
        {
            Item built = null, upgraded = null;
            PlayerState me = Home(p => {
                built = new Item { sid = 503, uid = server.world.NextUid() };
                upgraded = p.fortList[0];
                p.fortList.Add(built);
                p.turretBuilds[built.uid] = new Countdown(60, 60);
                p.turretUpgrades[upgraded.uid] = new Countdown(60, 60);
            });
            Assert.Equal(built.uid, Player.player.TurretProduceEvents[built.uid].fortUid);
            Assert.True(Player.player.TurretUpgradeEvents.ContainsKey(upgraded.uid));
            me.turretBuilds[built.uid].end = me.turretUpgrades[upgraded.uid].end = DateTime.UtcNow;
            Pass(61);
            Assert.True(Harness.RunUntil(() => Player.player.TurretProduceEvents.Count == 0 && Player.player.TurretUpgradeEvents.Count == 0));
            Assert.Empty(me.turretBuilds);
            Assert.Equal(502, me.fortList[0].sid);
            Assert.Equal(502, Player.player.FortList.First(f => f.uid == upgraded.uid).sid);
        }
        // The camera and the defence range stop zooming; until then the range takes no taps.
        static void Settle()
        {
            Assert.True(Harness.RunUntil(() => !ColonizeShipBehaviour.inLerp && Mathf.Abs(TBOrbit.mainOrbit.Distance - TBOrbit.mainOrbit.IdealDistance) < 0.1f));
        }

        // The defence layout: a ship placed (3012/5) leaves the hangar, is moved (3012/12) and
        // taken back (3012/6); the refinery not yet placed is put down (3012/11); a ship placed, then,
        // still selected, places a second; both cleared go back to the hangar with the layout saved on
        // leaving (3012/3). Each -> 1067.
        [Fact]
        public void DefenceLayoutIsEditedAndSaved()
        {
            PlayerState me = Home(p => p.stations[0].refineries[0].position = Vector3.zero);
            StationState st = me.stations[0];
            OpenColony();
            Screens.Press("ShipEdit");
            Screens.Press("defenseFleets");
            Assert.True(On(UiTag.DefendEdit));
            Assert.Equal(new[] { DefendUnitType.building, DefendUnitType.ship }, DefendEdit_Model.shipButtons.Items.Select(b => b.buttonClass));

            Screens.Select("shipButtons", 1);
            Settle();
            Assert.Null(Screens.Tap("defendRange"));
            Assert.True(Harness.RunUntil(() => st.defenders.Count == 1 && me.ships[3].count == 9));
            Assert.Equal(9, DefendEdit_Model.shipButtons.GetItem(1).Count);

            Screens.Press("cancel");
            string ship = "colonize_01(Clone)/ship_assault(Clone)";
            Assert.Null(Screens.Tap(ship));
            Screens.Press("Move");
            Settle();
            Assert.Null(TouchScreen.Run("tapat", "defendRange 0 0 0.2"));
            Assert.True(Harness.RunUntil(() => st.defenders[0].position.z > 1));

            Assert.Null(Screens.Tap(ship));
            Screens.Press("Remove");
            Assert.True(Harness.RunUntil(() => st.defenders.Count == 0 && me.ships[3].count == 10));

            Screens.Select("shipButtons", 0);
            Settle();
            Assert.Null(TouchScreen.Run("tapat", "defendRange 0.1 0 0"));
            Assert.True(Harness.RunUntil(() => st.refineries[0].position != Vector3.zero));

            Screens.Select("shipButtons", 0);
            Settle();
            Assert.Null(Screens.Tap("defendRange"));
            Assert.True(Harness.RunUntil(() => st.defenders.Count == 1));
            Assert.Null(TouchScreen.Run("tapat", "defendRange 0 0 -0.2"));
            Assert.True(Harness.RunUntil(() => st.defenders.Count == 2));
            Screens.Press("Clear");
            Screens.Press("back");
            Assert.True(On(UiTag.ShipEdit));
            Assert.True(Harness.RunUntil(() => st.defenders.Count == 0 && me.ships[3].count == 10));
            Assert.Empty(Ship().fleets);
        }
        static RefineBehaviour Refinery(string path)
        {
            return GameObject.Find(path + "(Clone)").GetComponent<RefineBehaviour>();
        }

        // A refinery holding an hour's output shows its collect bar; a tap collects (3010/12 ->
        // 1101): the metal is stored, the refinery is empty and the bar goes away.
        [Fact]
        public void RefineryOutputIsCollected()
        {
            PlayerState me = Home(p => {
                p.levelSid = 3;
                p.stations[0].refineries[0].collected = DateTime.UtcNow.AddHours(-1);
            });
            OpenColony();
            RefineBehaviour metal = Refinery("bld_refine_metal");
            Assert.True(Harness.RunUntil(() => metal.refine.ResCount >= 59 && metal.refinebar.IsVisiable));
            Assert.Null(Screens.Tap("bld_refine_metal(Clone)"));
            Assert.True(Harness.RunUntil(() => Player.player.Metal >= 5059));
            Assert.Equal(0, metal.refine.ResCount);
            Assert.False(metal.refinebar.IsVisiable);
            Assert.True(me.stations[0].refineries[0].collected > DateTime.UtcNow.AddMinutes(-1));
        }

        // Taps the metal refinery (level 3 commander, nothing to collect), then enters its screen.
        static void OpenRefinery()
        {
            OpenColony();
            Assert.Null(Screens.Tap("bld_refine_metal(Clone)"));
            Assert.True(On(UiTag.Building));
            Screens.Press("Enter");
            Assert.True(On(UiTag.RefineBuilding));
        }

        // The refinery screen speeds the refinery up for coins (3010/7 -> 1054) and upgrades its
        // collector ship (3012/15 -> 1131); asked twice, the server refuses and the builder robot comes
        // back; the upgrade is finished now (3009/29 -> 1134) and its timer no longer ends it.
        [Fact]
        public void RefinerySpeedUpAndCollectorShipUpgrade()
        {
            PlayerState me = Home(p => { p.levelSid = 3; p.stations[0].refineries[0].sid = 2302; });
            RefineryState r = me.stations[0].refineries[0];
            OpenRefinery();
            Screens.Press("SpeedUp");
            Confirm();
            Assert.True(Harness.RunUntil(() => Harness.Shown("InSpeedUp") == "True" && r.speedUp != null));
            Assert.Equal(980, Player.player.Coin);
            Assert.True(Refinery("bld_refine_metal").InSpeedUp);

            Screens.Press("RefineShips.0.Up");
            Assert.True(Harness.RunUntil(() => r.shipUps.Count == 1 && Player.player.Crystal == 4500));
            Assert.Equal(1, Player.player.ScvCount);
            Screens.Press("RefineShips.0.Up");
            Assert.True(Harness.RunUntil(() => Banner().Contains("already upgrading")));
            Assert.Equal(1, Player.player.ScvCount);

            Harness.RunUntil(() => false, 1.2f);
            Screens.Press("RefineShips.0.FinishNow");
            Assert.True(Harness.RunUntil(() => r.ships[0].sid == 552 && Player.player.ScvCount == 0));
            Assert.Equal(552, ((RefineBuilding)Ship().buildings[23]).refineShips[0].sid);
            Assert.Equal(2, ((RefineBuilding_Model)UnityEngine.Object.FindObjectOfType<RefineBuilding_View>().GetComponent<NguiRootContext>().Context).RefineShips.GetItem(0).Level);
            Pass(125);
            Assert.DoesNotContain("No upgrade", Banner());
        }

        // The collector ship's upgrade timer (3009/28 -> 1134) and the crystal refinery's upgrade
        // timer (3009/27 -> 1086) end on the client; the upgraded refinery's output is shown again.
        [Fact]
        public void CollectorShipAndRefineryUpgradesEndOnTheirTimers()
        {
            PlayerState me = Home(p => {
                p.levelSid = 3;
                p.scvCount = 1;
                p.stations[0].refineries[0].sid = 2302;
                p.stations[0].refineries[1].upgrade = new Countdown(30, 30);
            });
            RefineryState metal = me.stations[0].refineries[0], crystal = me.stations[0].refineries[1];
            OpenRefinery();
            Screens.Press("RefineShips.0.Up");
            Assert.True(Harness.RunUntil(() => metal.shipUps.Count == 1));
            metal.shipUps[metal.ships[0].uid].end = crystal.upgrade.end = DateTime.UtcNow;
            Pass(121);
            Assert.True(Harness.RunUntil(() => metal.ships[0].sid == 552 && ((RefineBuilding)Ship().buildings[23]).refineShips[0].sid == 552));
            Assert.True(Harness.RunUntil(() => Ship().buildings[24].sid == 2402 && Player.player.ScvCount == 0));

            crystal.collected = DateTime.UtcNow.AddHours(-1);
            Screens.Press("back");
            Assert.True(On(UiTag.ColonizeShip));
            RefineBehaviour rb = Refinery("bld_refine_crystal");
            Assert.True(Harness.RunUntil(() => rb.refine.ResCount >= 59 && rb.refinebar.IsVisiable));
        }

        // Collecting starts the dredgers on the space hulks; their lasers wear each hulk down and
        // they bring it in (3012/13 -> 1111) until none is left, the reward shown on the status bar.
        [Fact]
        public void DredgersCollectTheSpaceHulks()
        {
            PlayerState me = Home();
            OpenColony();
            Assert.Equal(2, Player.player.DebrisList.Count);
            Screens.Press("CollectAllRes");
            Assert.Equal("True", Harness.Shown("InCollect"));
            Assert.True(Harness.RunUntil(() => me.hulks.Count == 0 && Harness.Shown("Metal") == "5300", 30));
            Assert.Equal("False", Harness.Shown("InCollect"));
            Assert.Equal("1005", Harness.Shown("playerMoney"));
            Assert.Empty(Player.player.DebrisList);
        }
    }
}
