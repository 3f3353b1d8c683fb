// The commander screen (settings, mail, achievements, support) and the leaderboards,
// played as a player would from the main screen against the server stand-in started in this process.
using System;
using System.Linq;
using Host;
using Server;
using TorleVan.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CommanderTests : IDisposable
    {
        /// <summary>
        /// Each test stores the server it starts here, so Dispose can stop it once that test ends;
        /// xUnit makes a new instance for every test.
        /// </summary>
        ServerHost server;

        /// <summary>
        /// The server stays null if a test fails before StartGameAndServer returns, so the null
        /// check keeps Dispose from throwing then.
        /// </summary>
        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        // The main screen of a returning commander, then the commander screen.
        PlayerState OnCommanderScreen(Action<PlayerState> before = null)
        {
            server = LoginTests.StartGameAndServer();
            PlayerState me = server.world.Player("guest-returning");
            // The change made by before lands after the server has the player but before login, so
            // the client receives it at login as its starting state.
            if (before != null) before(me);
            // The state returned by EnterMainScreen replaces the one looked up above, and the
            // tests assert on that one.
            me = Harness.EnterMainScreen(server);
            Screens.Press("PlayerInfo");
            Assert.Equal(UiTag.GameSetting, UIManager.current.currentTag);
            // The predicate never holds, so this just runs the loop for 0.1 seconds and lets the
            // screen fill in before the tests read it.
            Harness.RunUntil(() => false, 0.1f);
            return me;
        }

        /// <summary>
        /// The view is looked up again on every get, so the model follows whichever
        /// GameSetting_View exists at the time; with none, the get throws.
        /// </summary>
        static GameSetting_Model Model
        {
            get { return (GameSetting_Model)UnityEngine.Object.FindObjectOfType<GameSetting_View>().GetComponent<NguiRootContext>().Context; }
        }

        [Fact]
        public void SoundLanguageAndRenameAreSavedAndSent()
        {
            PlayerState me = OnCommanderScreen();
            Screens.Press("HandleSoundToggle");
            Assert.Equal(0, PlayerPrefs.GetInt(GameSetting.SOUND_OPEN));
            Screens.Type("MusicPercent", "0.4");
            Assert.Equal(0.4f, PlayerPrefs.GetFloat(GameSetting.MUSIC_PERCENT));

            // A language picked then cancelled is stored and sent back as it was.
            TouchScreen.Run("click", "languageRoot/DE");
            Assert.True(Harness.RunUntil(() => me.lang == "DE"));
            Screens.Press("leftButton");
            Assert.Equal("EN", PlayerPrefs.GetString(GameSetting.LANG));
            Assert.True(Harness.RunUntil(() => me.lang == "EN"));

            Screens.Press("OpenChangeName");
            // NameCost of 100 is what the rename later takes: the coins go from 1000 to 900 once
            // Rigel is accepted.
            Assert.True(Harness.RunUntil(() => Model.NameCost == 100));
            Screens.Type("InputName", "Nova");
            Screens.Press("CheckName");
            // Prefixing "" turns a null ErroMsg into an empty string, so Contains can be polled
            // without throwing while the reply is awaited.
            Assert.True(Harness.RunUntil(() => ("" + Model.ErroMsg).Contains("taken")));
            Screens.Type("InputName", "Rigel");
            Screens.Press("CheckName");
            Assert.True(Harness.RunUntil(() => StatusBar_Model.PlayerName == "Rigel" && Player.player.Coin == 900));
            Assert.Equal("Rigel", me.roleName);
            Assert.False(Model.ShowNameBox);
        }

        [Fact]
        public void NewMailLightsTheBadgeItsCoinsArePaidAndReadMailIsCleared()
        {
            PlayerState me = OnCommanderScreen();
            // Reading the only mail and leaving turns the commander badge off, so only the later
            // push can turn it on again.
            Screens.Press("Mails.0.ReadMail");
            Screens.Press("BackMails");
            Screens.Press("back");
            Assert.False(MainScreen_Model.CommanderAlert);
            // The pushed fields are split by bars; the trailing 50 matches the coins credited on
            // reading, taking 1000 to 1050.
            server.Command("push 1010 Quartermaster|Salvage rights|Your share of the salvage.|50");
            Assert.True(Harness.RunUntil(() => MainScreen_Model.CommanderAlert && GameSetting_Model.Mails.Count == 2));
            // This second push has no coin field, and it stays unread, so ClearMail later keeps
            // exactly this one.
            server.Command("push 1010 Quartermaster|Patrol|Patrol at dawn.");

            Screens.Press("PlayerInfo");
            // The row is found by title so that the test does not depend on the order of the rows.
            int i = GameSetting_Model.Mails.Items.FindIndex(m => m.Title == "Salvage rights");
            Screens.Press("Mails." + i + ".ReadMail");
            Assert.Equal("Your share of the salvage.", GameSetting_Model.Content);
            Assert.True(Harness.RunUntil(() => Player.player.Coin == 1050 && GameSetting_Model.Mails.Count == 3));
            Screens.Press("ClearMail");
            Assert.True(Harness.RunUntil(() => Player.player.Mails.Count == 1));
            Assert.Equal("Patrol", me.mails.Single().title);
            Assert.Equal("Patrol", GameSetting_Model.Mails.Items.Single().Title);
        }

        // A mail the server no longer has: the list it sends instead replaces the rows shown.
        [Fact]
        public void ReadingAMailTheServerNoLongerHasShowsItsList()
        {
            PlayerState me = OnCommanderScreen();
            // The list is emptied under a lock on the world object, because the server in this
            // process also works on that state.
            lock (server.world) me.mails.Clear();
            Screens.Press("Mails.0.ReadMail");
            Assert.True(Harness.RunUntil(() => GameSetting_Model.Mails.Count == 0));
            Assert.Empty(Player.player.Mails);
        }

        [Fact]
        public void ClaimedAchievementPaysUnlocksOnThePlatformAndOpensTheNext()
        {
            // Progress set on achievement 81 before login makes it claimable, so AchieveNew is
            // already on when the screen opens.
            PlayerState me = OnCommanderScreen(p => p.achievements[81] = 1);
            Assert.True(GameSetting_Model.AchieveNew);
            int i = Model.MissionList.Items.FindIndex(a => a.mission.sid == 81);
            Screens.Press("MissionList." + i + ".getAward");
            Assert.True(Harness.RunUntil(() => Model.MissionList.Items.Any(a => a.mission.sid == 82)));
            // Claiming pays 10 coins (1000 to 1010), logs the platform unlock and puts 82 in the
            // list in place of 81.
            Assert.Equal(1010, Player.player.Coin);
            Assert.True(Harness.Logged("[activity] unlockAchievement(CgkIfirststeps81)"));
            Assert.False(Player.player.Achievments.ContainsKey(81));
            Assert.False(GameSetting_Model.AchieveNew);

            // Progress pushed for 82 turns both badges on again, and the server's own record of 82
            // reads 5.
            server.Command("push 1071 82=5");
            Assert.True(Harness.RunUntil(() => GameSetting_Model.AchieveNew && MainScreen_Model.CommanderAlert));
            Assert.Equal(5, me.achievements[82]);
        }

        [Fact]
        public void SupportMessageNeedsTextAndTheForumOpensFromTheLink()
        {
            OnCommanderScreen();
            server.Command("push 1231 http://localhost/forum help@localhost");
            // The wait on the email makes sure the push has arrived before the support form is
            // used.
            Harness.RunUntil(() => TorleVan.Net.Client.email == "help@localhost");
            TouchScreen.Run("click", "supportTypesRoot/2");
            // A message of spaces only must not be sent: after half a second ShowSendDone is still
            // false.
            Screens.Type("SupportMsg", "   ");
            Screens.Press("sendSupport");
            Harness.RunUntil(() => false, 0.5f);
            Assert.False(Model.ShowSendDone);
            Screens.Type("SupportMsg", "My refinery stopped.");
            Assert.True(Model.ShowSendButton);
            Screens.Press("sendSupport");
            Assert.True(Harness.RunUntil(() => Model.ShowSendDone));
            // Once a message is sent, the field is empty again.
            Assert.Equal("", Model.SupportMsg);

            Screens.Press("back");
            // The forum button is checked after reopening the screen, by which time the pushed
            // link is known.
            Screens.Press("PlayerInfo");
            Assert.True(Model.ShowForum);
            TouchScreen.Run("click", "forumButton");
            // Opening the link is seen through the harness log, since no browser runs here.
            Assert.True(Harness.Logged("OpenURL: http://localhost/forum"));
        }

        [Fact]
        public void LeaderboardsListCommandersAndCorpsAndTellMyPlace()
        {
            OnCommanderScreen(p => { p.score = 150; p.honorSid = 72; });
            Screens.Press("back");
            Screens.Press("ShowRank");
            Assert.Equal(UiTag.Rank, UIManager.current.currentTag);
            Rank_Model rank = (Rank_Model)UnityEngine.Object.FindObjectOfType<Rank_View>().GetComponent<NguiRootContext>().Context;
            // The wait ends only when more than one row has arrived and the commander's own place
            // is index 1.
            Assert.True(Harness.RunUntil(() => rank.PlayerRank.Count > 1 && rank.PlayerRankIndex == 1));
            Assert.Equal("Vega", rank.PlayerRank.Items[0].Name);
            Assert.Equal("Icon_Honor_02", rank.PlayerRank.Items[0].Icon);
            Assert.Equal(0.5f, rank.PlayerRank.Items[0].ScorePercent);
            Assert.Equal("1", StatusBar_Model.RankTip);

            Screens.Press("SwitchToLocalRank");
            Assert.True(Harness.RunUntil(() => rank.PlayerLocalLabel == Localization.Get("lan1")));
            Screens.Press("SwitchToCorpsRank");
            // The corps board counts as loaded when it has one row for each corps in the server's
            // world.
            Assert.True(Harness.RunUntil(() => rank.CropsRank.Count == server.world.Corps.Count));
        }
    }
}
