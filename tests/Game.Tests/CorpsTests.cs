// The corps screen, the PvE star map and the SLG map of the corps, played from the main
// screen as a player would against the server stand-in started in this process.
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
    public class CorpsTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        static T Model<T>() where T : class
        {
            return Screens.OnScreen().Select(r => r.Context).OfType<T>().First();
        }

        // What a bound property on screen shows, or null.
        static string Seen(string name)
        {
            return Screens.OnScreen().SelectMany(r => r.Context.Show("")).FirstOrDefault(p => p.Key == name).Value;
        }

        // Logs in to the main screen as the leader of a corps of their own.
        CorpsState Leader()
        {
            server = LoginTests.StartGameAndServer();
            CorpsState c = server.world.NewCorps(server.world.Player("guest-returning"), "Orion Guard");
            Harness.EnterMainScreen(server);
            return c;
        }

        // The donation sliders preview the merit, red past the stock; a donation takes the resources
        // and feeds the tech; a typed notice offers to publish; a name another corps has is refused; an
        // applicant let in becomes deputy.
        [Fact]
        public void LeaderDonatesIsRefusedATakenNameAndMakesAnApplicantDeputy()
        {
            CorpsState c = Leader();
            PlayerState altair = server.world.players.Values.First(p => p.roleName == "Altair");
            c.applies.Add(new MemberState { player = altair });
            Screens.Press("CorpsView");
            Corps_Model corps = Model<Corps_Model>();
            Corps_View view = UnityEngine.Object.FindObjectOfType<Corps_View>();
            Screens.Press("Techs.0.ShowDonate");
            TouchScreen.Run("slide", "metalSlider 0.5");
            TouchScreen.Run("slide", "crystalSlider 0.02");
            Assert.Equal((104, 10), (corps.CorpsMerit, corps.Contribution));
            Assert.Equal((Color.red, Color.white), (view.metalSlider.thumb.GetComponent<UIWidget>().color, view.crystalSlider.foregroundWidget.color));
            TouchScreen.Run("slide", "metalSlider 0");
            Assert.Equal(4, corps.CorpsMerit);
            Screens.Press("Donate");
            Assert.True(Harness.RunUntil(() => Player.player.Crystal == 1000));
            Assert.Equal(504, Player.player.CorpsMerit);
            Assert.Equal("4/1,000", corps.Techs.GetItem(0).ExpLabel);
            Screens.Type("Notice", "Drills at nine");
            Assert.True(corps.ShowPublish);

            Screens.Press("ShowEdit");
            Screens.Type("EditCorpsName", "Iron Star");
            Screens.Press("Save");
            Assert.True(Harness.RunUntil(() => Seen("Text") == "That corps name is taken."));
            Assert.Equal("Orion Guard", c.name);

            corps.Applies.GetItem(0).ReviewPass();
            Assert.True(Harness.RunUntil(() => corps.Members.Count == 2));
            corps.Members.Items.First(m => m.MemberName == "Altair").Assistant();
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => corps.Members.Items.Any(m => m.TitleName == "Deputy")));
            Assert.Equal(2, c.Member(altair).position);
        }

        // A newcomer's application to a corps that reviews applicants is sent; the corps they found
        // takes the location, join condition and colour chosen on the form; leaving it is asked first.
        [Fact]
        public void NewcomerAppliesThenFoundsACorpsWithTheChosenLook()
        {
            server = LoginTests.StartGameAndServer();
            Harness.EnterMainScreen(server);
            Screens.Press("CorpsView");
            Corps_Model corps = Model<Corps_Model>();
            Assert.True(Harness.RunUntil(() => corps.CorpsList.Count == 3));
            Screens.Select("CorpsList", corps.CorpsList.Items.FindIndex(b => b.CorpsName == "Blue Halo"));
            Screens.Press("Join");
            Assert.True(Harness.RunUntil(() => Seen("Text") == "Application sent. The corps will review it."));
            Screens.Press("ShowCreate");
            Assert.Equal("International", corps.EditLocation);
            Screens.Type("EditCorpsName", "Nebula Wardens");
            Screens.Select("locationList", 4);
            Screens.Select("conditionList", 1);
            TouchScreen.Run("slide", "corpsColorSelector 0.5");
            Screens.Press("Save");
            Assert.True(Harness.RunUntil(() => corps.CorpsName == "Nebula Wardens"));
            CorpsState c = server.world.Corps.Values.First(x => x.name == "Nebula Wardens");
            Assert.Equal((4, 1, NGUIMath.ColorToInt(Color.yellow)), (c.location, c.condition, c.color));
            Screens.Press("Quit");
            Assert.Equal("Leave the corps?", Seen("Msg"));
        }

        // The star map opens from the battle modes, a tapped star shows its rewards, and a refresh
        // of that star (held, an hour until it refreshes) shows its hourly output.
        [Fact]
        public void StarMapShowsTheTappedStarAndItsRefresh()
        {
            server = LoginTests.StartGameAndServer();
            Harness.EnterMainScreen(server);
            Screens.Press("Battle");
            Screens.Press("pveMode");
            Assert.Equal(UiTag.StarMap, UIManager.current.currentTag);
            Assert.True(Harness.RunUntil(() => Screens.Find("StarMap/1") != null));
            App.Run("click StarMap/1");
            Assert.Equal("Outpost Alpha", Harness.Shown("StarName"));
            Assert.Equal("500", Harness.Shown("MetalCount"));
            server.Command("push 1025 1 0 3600");
            Assert.True(Harness.RunUntil(() => Player.player.fieldStars[1].refreshEvent != null));
            Assert.Equal(((FieldStar)SampleFactory.fieldStarSample.get(1)).proMetal + "/h", Harness.Shown("MetalCount"));
        }

        // Logs in as the leader of a corps and opens the SLG map from the battle modes.
        CorpsState OnSlgMap(Action<CorpsState> before = null)
        {
            // What the SLG map keeps in statics from a game before (the process would have ended).
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Static;
            ((System.Collections.IDictionary)typeof(SlgMapBehaviour).GetField("openFowPosList", f).GetValue(null)).Clear();
            typeof(Slg_View).GetField("_viewState", f).SetValue(null, Slg_View.ViewType.MAP_VIEW);
            MapUnitBehaviour.myTargetCorp = null;
            MapUnitBehaviour.myStarStringBuildEvent = null;
            CorpsState c = Leader();
            if (before != null) before(c);
            Screens.Press("Battle");
            Assert.True(Harness.RunUntil(() => !DynGalaxy_Model.InSlgReq));
            Screens.Press("slgMode");
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.SLG));
            return c;
        }

        CorpsState Named(string name)
        {
            return server.world.Corps.Values.First(c => c.name == name);
        }

        // Whether the map shows the corps out of the fog.
        static bool Seen(CorpsState c)
        {
            return Slg_View.instance.mapBehaviour.getMapUnit(c.uid).isVisiable;
        }

        // The map shows every corps sector; the player's is found, its neighbours are out of the fog and
        // the far sector of Solar Wind is not; Blue Halo's nebula takes its quarter turn. A corps founded
        // since, in a cell that was empty, doesn't break the map loaded again.
        [Fact]
        public void SlgMapLoadsTheSectorsAndTheFog()
        {
            CorpsState c = OnSlgMap();
            Assert.Equal(c.uid, SlgMapBehaviour.MyCorpsBase.unit.corpsID);
            Assert.Equal(4, Slg_View.instance.mapBehaviour.units.Count);
            Assert.True(Seen(Named("Blue Halo")));
            Assert.False(Seen(Named("Solar Wind")));
            Assert.Contains(Slg_View.instance.mapBehaviour.NebulaRoot.GetComponentsInChildren<SlgNebulaBehaviour>(true),
                n => Mathf.Abs(n.transform.rotation.eulerAngles.y - 90f) < 0.1f);

            server.world.NewCorps(server.world.Player("npc-dawn"), "Nova Dawn");
            Screens.Press("back");
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag != UiTag.SLG && !DynGalaxy_Model.InSlgReq));
            Screens.Press("slgMode");
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.SLG));
            Assert.True(Harness.RunUntil(() => Slg_View.instance.mapBehaviour.units.Count == 5));
            Harness.RunUntil(() => false, 0.5f);
            Assert.False(Harness.Logged("NullReferenceException"));
        }

        // A tapped enemy sector opens the attack box with its hp; once Iron Star aims at the player's
        // corps, its string shows and the player's own sector has it in the under-attack box, with its
        // count read past a corps not on this map, until the string is given up.
        [Fact]
        public void TappedSectorsOpenTheAttackAndUnderAttackBoxes()
        {
            OnSlgMap();
            Slg_Model slg = Model<Slg_Model>();
            Screens.Tap("corps2/4");
            Assert.True(Harness.RunUntil(() => slg.CorpsHP == "2000/2000"));
            Assert.True(slg.ShowAttackBox);
            Assert.Equal(Slg_Model.STATUS_READY, slg.StarStatus);
            // A corps founded since the map was loaded aims too; the server lists it first.
            CorpsState iron = Named("Iron Star");
            server.world.Corps.Remove(iron.uid);
            server.world.NewCorps(server.world.Player("npc-dawn"), "Nova Dawn").target = SlgMapBehaviour.MyCorpsBase.unit.corpsID;
            server.world.Corps[iron.uid] = iron;
            server.Command("push 1217 Iron Star|Orion Guard");
            Screens.Tap("MyBase/4");
            Assert.True(Harness.RunUntil(() => slg.UnderAttackList.Count == 1));
            Assert.True(slg.ShowUnderAttackBox);
            Assert.Equal("Iron Star", slg.UnderAttackList.GetItem(0).CorpsName);
            Assert.Equal("2/1", slg.UnderAttackList.GetItem(0).Count);
            string line = "0_" + Named("Iron Star").uid + "-" + SlgMapBehaviour.MyCorpsBase.unit.corpsID;
            Assert.NotNull(GameObject.Find(line));
            server.Command("push 1217 Iron Star|-");
            Assert.True(Harness.RunUntil(() => GameObject.Find(line) == null));
        }

        // A string toward the far Solar Wind lifts its fog and turns into the attack line when its
        // timer ends; a plain member may not aim the corps.
        [Fact]
        public void StarStringIsBuiltOnItsTimerAndNotByAPlainMember()
        {
            CorpsState c = OnSlgMap();
            Slg_Model slg = Model<Slg_Model>();
            Screens.Tap("corps3/4");
            Screens.Press("ConnectString");
            Assert.True(Harness.RunUntil(() => slg.StarStatus == Slg_Model.STATUS_BUILDING));
            Assert.True(Seen(Named("Solar Wind")));
            Engine.Advance(41);
            Assert.True(Harness.RunUntil(() => slg.StarStatus == Slg_Model.STATUS_ATTACK, 3));
            Assert.NotNull(MapUnitBehaviour.MyAttackLine);

            c.members[0].position = 3;
            Screens.Tap("corps1/4");
            Screens.Press("ConnectString");
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Seen("Text") == "Only the leader or a deputy aims the corps."));
            Assert.Equal(Named("Solar Wind").uid, c.target);
        }

        // In the planet view of the corps its string has reached, a station locked by another attacker
        // shows its lock and hp; attacking a free one locks it on the server and readies the battle.
        [Fact]
        public void PlanetViewShowsLocksAndAttackReadiesTheBattle()
        {
            CorpsState halo = null;
            OnSlgMap(c => { halo = Named("Blue Halo"); c.target = halo.uid; c.stringBuild = new Countdown(0, 20); });
            Screens.Tap("corps2/4");
            Screens.Press("Attack");
            MapUnitBehaviour planet = Slg_View.instance.mapBehaviour.getMapUnitBehaviour(halo.uid);
            Assert.True(Harness.RunUntil(() => planet.GetComponentsInChildren<CorpsDataBehaviour>().Length == 2));
            server.Command("push 1258 Deneb lock");
            server.Command("push 1259 Deneb 250");
            CorpsDataBehaviour[] stations = planet.GetComponentsInChildren<CorpsDataBehaviour>();
            CorpsDataBehaviour deneb = stations.First(x => x.corpsData.roleName == "Deneb"), rigel = stations.First(x => x != deneb);
            Assert.True(Harness.RunUntil(() => deneb.corpsData.isLock && deneb.corpsData.hp == 250));
            SlgMapBehaviour.SelectCorpsMember = rigel;
            Screens.Press("battle");
            Assert.True(Harness.RunUntil(() => BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY));
            Assert.Equal(9, Player.player.SlgEnergy);
            Assert.Equal(Player.player.UserId, halo.members.First(m => m.player.roleName == "Rigel").lockedBy);

            // The map's music, paused while the battle readies, plays again once the player backs out to the map.
            AudioSource music = BGMManager.bgmMap["mainBGM"].audioSrc;
            Assert.True(Harness.RunUntil(() => !music.isPlaying));
            Screens.Press("back");
            Assert.Equal(UiTag.SLG, UIManager.current.currentTag);
            Assert.True(music.isPlaying);
        }

        // An invitation into Blue Halo's alliance declined with the dialog's cancel stays declined;
        // a second one accepted brings the corps into the alliance, on the map too (1213), whose master
        // is then the one to ask others.
        [Fact]
        public void AllianceInvitationIsDeclinedThenAccepted()
        {
            CorpsState c = OnSlgMap();
            Slg_Model slg = Model<Slg_Model>();
            Screens.Press("OpenLeague");
            server.Command("push 1262 Blue Halo|Orion Guard");
            Assert.True(Harness.RunUntil(() => Slg_Model.InvitationList.Count == 1));
            Screens.Press("InvitationList.0.openDialog");
            Screens.Press("leftButton");
            Assert.True(Harness.RunUntil(() => Slg_Model.InvitationList.Count == 0));
            Assert.Equal(c.uid, c.master);

            server.Command("push 1262 Blue Halo|Orion Guard");
            Assert.True(Harness.RunUntil(() => Slg_Model.InvitationList.Count == 1));
            Screens.Press("InvitationList.0.openDialog");
            Screens.Press("rightButton");
            Assert.True(Harness.RunUntil(() => Slg_Model.AllianceList.Count == 3));
            Assert.Equal(Named("Blue Halo").uid, SlgMapBehaviour.MyCorpsBase.unit.masterCorpsID);
            Assert.True(Seen(Named("Solar Wind")));
            Screens.Tap("corps1/4");
            Assert.True(Harness.RunUntil(() => slg.ShowAttackBox));
            Assert.False(slg.ShowLeague);
        }

        // An alliance chat line comes back to the sender, as do lines said on each other channel chosen;
        // a shared battle in it replays, a system message shows last, and the energy bar stands full.
        [Fact]
        public void SlgChatReplaysASharedBattleAndShowsSystemMessages()
        {
            OnSlgMap();
            Slg_Model slg = Model<Slg_Model>();
            Assert.Equal(1f, slg.EnergyPercent);
            PlayerState me = server.world.Player("guest-returning");
            TorleVan.Net.ByteBuffer defence = new TorleVan.Net.ByteBuffer(), attack = new TorleVan.Net.ByteBuffer();
            me.Defence(server.world).Write(defence);
            me.WriteAttack(attack);
            server.world.battles[777] = new BattleLog { uid = 777, seed = 5, attacker = me.userId, defenceBytes = defence.byteArry, attackBytes = attack.byteArry, record = new byte[4] };
            Screens.Press("OpenChat");
            Screens.Type("LastMsg", "well fought [777]");
            Screens.Press("ChatSend");
            Assert.True(Harness.RunUntil(() => Slg_Model.ChatList.Count == 1));
            SlgChatMsg line = Slg_Model.ChatList.GetItem(0);
            Assert.Equal("well fought ", line.Msg);
            Assert.Equal("Vega", line.PlayerName);
            string[] channels = { "Corps", "Global", "Language" };
            for (int i = 1; i <= 3; i++)
            {
                Screens.Select("chanelList", i);
                Assert.Equal(channels[i - 1], slg.SelectChanel);
                Screens.Type("LastMsg", "line " + i);
                Screens.Press("ChatSend");
                Assert.True(Harness.RunUntil(() => Slg_Model.ChatList.Items.Any(m => m.Msg == "line " + i)));
            }
            server.Command("push 1254 The war rages on.");
            Assert.True(Harness.RunUntil(() => slg.LastSystemMsg == "The war rages on."));
            line.Replay();
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.BattleReplay));
        }

        // The season's end opens the result on the SLG map; its award is claimed once, and again in
        // the next season.
        [Fact]
        public void SeasonEndAwardIsClaimedOnceASeason()
        {
            OnSlgMap();
            server.Command("push 1211");
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.SLG_END));
            Assert.False(SlgEnd_Model.IsWin);
            Screens.Press("close");
            Assert.True(Harness.RunUntil(() => SlgEnd_Model.IsGet));
            Assert.Equal(550, Player.player.CorpsMerit);
            server.Command("push 1211");
            Assert.True(Harness.RunUntil(() => !SlgEnd_Model.IsGet));
            Screens.Press("close");
            Assert.True(Harness.RunUntil(() => Player.player.CorpsMerit == 600));
        }
    }
}
