// The battle-mode picker, PvP and PvE battles fought in the client to their result, the
// military exercise and the tutorial war game, reinforcements and buffs, a report's replay and the GM
// tool's PvE level, played as a player would against the server stand-in started in this process.
using System;
using System.Linq;
using Host;
using Server;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : IDisposable
    {
        ServerHost server;

        public BattleTests()
        {
            // The battle's static events still hold the listeners of the scenes earlier tests left.
            BattleScene.battleReadyEvent = null; BattleScene.battleStartEvent = null; BattleScene.endBattleEvent = null;
            BattleScene.errorCloseBattleEvent = null; BattleScene.errorBattleStartEvent = null; BattleScene.battleSupportEvent = null;
            BattleSceneBehaviour.battleBuffChange = null;
            Reset();
        }

        // The battle state a fresh start has, for the tests that come after.
        static void Reset()
        {
            BattleScene.sceneState = BattleScene.BattleState.BATTLE_END;
            BattleSceneBehaviour.inReplayMode = false;
            BattleScreen_Model.ScreenMode = 0;
            DynGalaxy_View.battleMode = DynGalaxy_View.BattleMode.none;
        }

        public void Dispose()
        {
            if (server != null) server.Stop();
            Reset();
        }

        PlayerState Home(Action<PlayerState> prepare = null)
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = server.world.Player("guest-returning");
            if (prepare != null) prepare(me);
            return Harness.EnterMainScreen(server);
        }

        // The text a pop-up (POP_Warning the banner, POP_Msg the message box) last showed.
        static string Popped(string pop)
        {
            GameObject view = Engine.AllObjects.First(o => o.name == pop);
            return view.GetComponent<NguiRootContext>().Context.Show("").First(p => p.Key == "Text").Value ?? "";
        }

        static bool On(UiTag tag)
        {
            return UIManager.current.currentTag == tag;
        }

        // The game runs with its clock sped up, a fifth of a second a frame, until done.
        static bool Fight(Func<bool> done, float gameSeconds)
        {
            for (float t = 0; t < gameSeconds && !done(); t += 0.2f)
            {
                Engine.Advance(0.2f);
                App.Frame();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }

        // Waits for the defence to arrive and be shown, starts the battle, picks the first fleet and, once the
        // camera stands at the jump distance, taps the battle scene to send it in.
        static void StartAndSend()
        {
            Assert.True(Harness.RunUntil(() => BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY));
            Assert.True(Fight(() => BattleScreen_Model.ScreenMode == 1, 20));
            Screens.Press("StartBattle");
            Assert.True(Harness.RunUntil(() => BattleScene.InBattle));
            Screens.Press("Fleets.0");
            Assert.True(Fight(() => TBOrbit.mainOrbit.distance >= 39.99f, 20));
            Assert.Null(Screens.Tap("BattleScene"));
            Assert.Equal(3, BattleSceneBehaviour.Attackers.Count);
        }

        static void Pvp()
        {
            Screens.Press("Battle");
            Screens.Press("pvpMode");
            Screens.Press("rightButton");
        }

        // The picker asks for the corps war's clock; a commander outside a corps may not enter.
        [Fact]
        public void BattleModePickerShowsTheCorpsWarClock()
        {
            Home();
            Screens.Press("Battle");
            Assert.True(On(UiTag.BattleMode));
            Assert.True(Harness.RunUntil(() => Harness.Shown("InSlgReq") == "False"));
            Assert.Equal("False", Harness.Shown("CanEnter"));
            Assert.NotNull(DynGalaxy_View.slgTimeEvent);
            Assert.Equal("50", Harness.Shown("PVPCost"));
            Screens.Press("slgMode");
            Assert.Equal("Join a corps to take part in the corps war.", Popped("POP_Warning"));
        }

        // A PvP battle is fought in the client to its result: the undefended station falls, the
        // server reports the win with the loot, the record is uploaded and both report lists get it.
        [Fact]
        public void PvpBattleIsFoughtToTheResultAndItsRecordUploaded()
        {
            PlayerState me = Home();
            PlayerState nova = server.world.players.Values.First(p => p.roleName == "Nova");
            Pvp();
            Assert.True(On(UiTag.Battle));
            StartAndSend();
            Assert.True(Fight(() => On(UiTag.BattleResult), 240));
            Assert.Equal("True", Harness.Shown("IsWin"));
            Assert.Equal("Nova", Harness.Shown("Defender"));
            Assert.Equal(5000 - 50 + 500, me.metal);
            Assert.Equal(90, me.energy);
            Assert.True(Harness.RunUntil(() => me.reports.Count == 1 && me.reports[0].record != null));
            Assert.Same(me.reports[0], nova.reports[0]);
            Assert.Equal(me.metal, Player.player.Metal);
            Assert.Single(Player.player.Reports);
        }

        // A search the server refuses (the player's metal is gone) closes the battle screen.
        [Fact]
        public void SearchWithoutTheMetalIsRefusedAndTheBattleScreenCloses()
        {
            PlayerState me = Home();
            me.metal = 10;
            Pvp();
            Assert.True(Harness.RunUntil(() => On(UiTag.BattleMode)));
            Assert.Null(me.fight);
            Assert.Equal(10, me.metal);
            Assert.Equal(BattleScene.BattleState.BATTLE_END, BattleScene.sceneState);
        }

        // Quitting a battle the server no longer has gets 1009: the result screen opens with no
        // report and no record is uploaded.
        [Fact]
        public void QuitFromABattleTheServerDroppedEndsWithoutAReport()
        {
            PlayerState me = Home();
            Pvp();
            StartAndSend();
            me.fight = null;
            Screens.Press("endBattle");
            Assert.True(Fight(() => On(UiTag.BattleResult), 20));
            Assert.Equal("False", Harness.Shown("IsWin"));
            Assert.Null(BattleEnd_Model.Report);
            Assert.False(Harness.Logged("NullReferenceException"));
            Assert.Empty(server.world.battles);
        }

        // A star picked on the star map is attacked (3006/6, 3006/7); the flagship jumps in and
        // fires its special ammo; the outpost falls and the star keeps its score.
        [Fact]
        public void PveStarIsConqueredWithTheFlagshipsHelp()
        {
            PlayerState me = Home();
            Screens.Press("Battle");
            Screens.Press("pveMode");
            Harness.RunUntil(() => false, 0.5f);
            Screens.Find("DUI Root/StarMap/1").SendMessage("OnClick");
            Screens.Press("battle");
            Assert.True(Harness.RunUntil(() => Harness.Shown("DefendName") == "Outpost Alpha"));
            StartAndSend();
            Screens.Press("FlagShip");
            Assert.True(Fight(() => BattleScreen_Model.ScreenMode == 2 && BattleScreen_Model.IsLockTarget, 20));
            Ammo ammo = Player.player.AmmoList[0];
            Screens.Find(ammo.uid.ToString()).SendMessage("OnClick");
            Assert.True(Harness.RunUntil(() => me.ammoList.Count == 0 && me.fight.flagshipIn));
            Assert.True(Fight(() => On(UiTag.BattleResult), 240));
            Assert.Equal("True", Harness.Shown("IsWin"));
            Assert.True(me.StarScore(1) > 0);
            Assert.Equal(me.StarScore(1), Player.player.fieldStars[1].score);
            Assert.Equal(90, me.energy);
        }

        // With a ship on guard, the colony station runs the tutorial war game until its raiders
        // are down (3016/3); the military exercise then costs no energy and loses no ships.
        [Fact]
        public void WarGameEndsOnTheServerAndTheExerciseCostsNothing()
        {
            PlayerState me = Home(p => p.stations[0].defenders.Add(new Defender { uid = 900, type = 3, position = new Vector3(0, 0, 12) }));
            Assert.Null(Screens.Tap("HomePlanet"));
            Assert.True(Harness.RunUntil(() => BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME));
            Assert.True(Fight(() => me.warGameDone, 60));
            Assert.Equal(BattleScene.BattleState.BATTLE_END, BattleScene.sceneState);

            Screens.Press("MilitaryExercise");
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Harness.Shown("DefendName") == "Vega"));
            StartAndSend();
            Assert.Equal(100, me.energy);
            Screens.Press("endBattle");
            Assert.True(Fight(() => On(UiTag.BattleResult), 20));
            Screens.Press("Confirm");
            Assert.True(On(UiTag.ColonizeShip));
            Assert.Equal(10, me.ships[3].count);
        }

        // Reinforcements pushed (1130) jump in beside the player's fleet; a buff the server finds
        // no merit for is refused and the client takes the server's merit.
        [Fact]
        public void ReinforcementsJoinAndABuffWithoutMeritIsRefused()
        {
            PlayerState me = Home();
            Pvp();
            StartAndSend();
            Assert.StartsWith("pushed 1130 (4 ships) to 1", server.Command("push 1130 4"));
            Assert.True(Harness.RunUntil(() => BattleSceneBehaviour.Attackers.Count == 7));
            me.corpsMerit = 10;
            Screens.Press("BattleBuffA");
            Screens.Press("BattleBuffList.0.BuyAction");
            Assert.True(Harness.RunUntil(() => Player.player.CorpsMerit == 10));
            Assert.Equal("Icon_buff_01", Harness.Shown("BattleBuff_A"));
        }

        // A report's replay (3005/2 -> 1099) rebuilds the battle and plays its record: the fleet
        // jumps, a defender falls where the record says, the end returns to the reports; a report
        // without a record is refused.
        [Fact]
        public void ReportReplaysItsRecord()
        {
            BattleRecord record = new BattleRecord();
            record.actions.Enqueue(new FleetJumpReAction { timeOffset = 0.5f, fleetIndex = 0, jumpPosition = new Vector3(0, 2, -40) });
            record.actions.Enqueue(new DefDestoryAction(0, 0, 0, 0, 3) { timeOffset = 1f });
            record.actions.Enqueue(new ReplayEnd { timeOffset = 20f });
            ByteBuffer bytes = new ByteBuffer();
            record.bytesWrite(bytes);
            PlayerState me = Home(p => {
                PlayerState nova = server.world.players.Values.First(x => x.roleName == "Nova");
                nova.stations[0].defenders.Add(new Defender { uid = 901, type = 3, position = new Vector3(10, 0, -8) });
                ByteBuffer defence = new ByteBuffer(), attack = new ByteBuffer();
                nova.Defence(server.world).Write(defence);
                p.roleName = "Vega";
                p.WriteAttack(attack);
                p.reports.Add(new BattleLog { uid = 71, attacker = p.userId, attackerName = "Vega", defenderName = "Nova", attackerWon = true,
                    defenceBytes = defence.byteArry, attackBytes = attack.byteArry, record = bytes.byteArry });
                p.reports.Add(new BattleLog { uid = 72, attacker = p.userId, attackerName = "Vega", defenderName = "Nova", time = DateTime.UtcNow.AddHours(-1) });
            });
            Screens.Press("PlayerInfo");
            Screens.Press("Reports.1.Replay");
            Assert.True(Harness.RunUntil(() => Popped("POP_Warning") == "This battle has no replay."));
            Screens.Press("Reports.0.Replay");
            Assert.True(Harness.RunUntil(() => On(UiTag.BattleReplay)));
            Assert.True(Fight(() => BattleSceneBehaviour.Attackers.Count == 3, 10));
            GameObject guard = BattleSceneBehaviour.Defenders.First(d => d != null && d.GetComponent<ShipBehaviour>() != null);
            Assert.True(Fight(() => guard == null || !On(UiTag.BattleReplay), 30));
            Assert.True(On(UiTag.BattleReplay));
            Assert.True(Fight(() => On(UiTag.GameSetting), 30));
            Assert.False(BattleSceneBehaviour.inReplayMode);
        }

        // The GM tool saves the player's station and its defence as the PvE level of a star,
        // which that star's battle then meets; an unknown star is named in the answer.
        [Fact]
        public void GmToolSavesTheStationAsAPveLevel()
        {
            PlayerState me = Home(p => p.stations[0].defenders.Add(new Defender { uid = 902, type = 3, position = new Vector3(0, 0, 12) }));
            Assert.Null(Screens.Tap("HomePlanet"));
            Assert.True(On(UiTag.ColonizeShip));
            Screens.Press("SaveTo");
            Screens.Type("InputText", "99");
            Screens.Press("Confirm");
            Assert.True(Harness.RunUntil(() => Popped("POP_Msg") == "No field star 99."));
            Screens.Press("Confirm");
            Screens.Press("SaveTo");
            Screens.Type("InputText", "2");
            Screens.Press("Confirm");
            Assert.True(Harness.RunUntil(() => server.world.levels.ContainsKey(2)));
            Assert.Single(server.world.levels[2].guards);
            Assert.Equal("Vega", me.roleName);
            Assert.NotEqual(902, server.world.levels[2].guards[0].uid);
        }
    }
}
