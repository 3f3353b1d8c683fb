// Time events, tutorial triggers, orbit camera, music settings, error log upload and the
// scene helpers, each from the start (scene 0, login, the universe) against the server stand-in.
using System;
using System.IO;
using System.Linq;
using Host;
using Server;
using TorleVan.Trigger;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EngineTests : IDisposable
    {
        ServerHost server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        // A commander with a home station (the colony ship mission still open) logs in up to the main
        // screen, the error log posted to the server stand-in; with the server already up, the game is
        // started again on the same settings.
        Settings Home(Settings s = null)
        {
            if (server == null)
            {
                s = Harness.NewSettings();
                server = LoginTests.StartGameAndServer(s);
                s.logUrl = "http://localhost:" + server.config.logPort + "/log";
                PlayerState me = server.world.Player("guest-e6");
                me.roleName = "Vega";
                me.stations[0].state = ColonizeStation.State.DEFEND_HOME;
                PlayerPrefs.SetString(Tag.TMP_USER_ID, "guest-e6");
            }
            else Harness.Start(s);
            Assert.True(Harness.EnterGame());
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.MainScreen));
            return s;
        }

        // The timer Client starts in scene 0 runs a time event's end action once its time is over.
        [Fact]
        public void TimeEventEndsOnTheTimerStartedWithTheGame()
        {
            Harness.Start();
            TimeEventManager.clear();   // events of the players of earlier tests
            Assert.True(Harness.RunUntil(() => Application.loadedLevelName == "login"));
            bool over = false;
            TimeEventManager.DelyAction(60f, () => over = true);
            Harness.RunUntil(() => over, 0.3f);
            Assert.False(over);
            Engine.Advance(60f);
            Assert.True(Harness.RunUntil(() => over, 1f));
        }

        // Entering the main screen shows the welcome captions and enables the shipyard group, which
        // then hears the shipyard being selected: the officer talks, answered by a tap, and a hand points
        // at it; in the shipyard the first ship ordered brings the build caption.
        [Fact]
        public void TutorialTriggersRunOnTheirEventsAndEnableTheNextGroup()
        {
            Home();
            Help_Model help = (Help_Model)Help_View.helpView.GetComponent<NguiRootContext>().Context;
            Assert.True(Harness.RunUntil(() => help.Caption == Localization.Get("Tutorial1") || help.Caption == Localization.Get("Tutorial2")));
            Assert.True(TriggerManager.triggers.Where(t => t.group == "shipyard").All(t => t.IsEnable));
            Screens.Tap("bld_shipyard(Clone)");
            Assert.Equal(Localization.Get("Tutorial3"), help.Talk);
            Assert.Equal((int)ShowGesture.GestureTypes.tap, help.GestureType);
            Assert.StartsWith("pressed", Screens.Press("NextTalk"));
            Assert.False(help.ShowTalk);
            Screens.Press("Enter");
            Assert.True(Harness.RunUntil(() => UIManager.current.currentTag == UiTag.Shipyard));
            Screens.Press("Produce");
            Assert.True(Harness.RunUntil(() => help.Caption == Localization.Get("Tutorial4"), 3));
        }

        // A tapped building takes its preset from `locations`; a drag turns and a pinch zooms.
        [Fact]
        public void TappedBuildingGetsItsPresetViewThenDragAndPinchMoveTheCamera()
        {
            Home();
            TBOrbit orbit = TBOrbit.mainOrbit;
            Transform yard = GameObject.Find("bld_shipyard(Clone)").transform;
            TBOrbitData preset = TBOrbit.locations[yard.name];
            Screens.Tap(yard.name);
            Assert.Equal(yard, orbit.Target);
            Assert.True(Harness.RunUntil(() => !orbit.smoothLookAt && Mathf.Abs(orbit.Distance - preset.idealDistance) < 0.1f));
            Assert.Equal(new Vector2(preset.idealPitch, preset.idealYaw), new Vector2(orbit.Pitch, orbit.Yaw));
            Assert.True(Vector3.Distance(yard.position - orbit.transform.forward * orbit.Distance, orbit.transform.position) < 0.2f);
            FingerGestures.Drag(new Vector2(10f, 0f));
            Assert.Equal(preset.idealYaw + 10f * orbit.yawSensitivity * 0.02f, orbit.IdealYaw, 3);
            FingerGestures.Pinch(2f);
            Assert.Equal(preset.idealDistance - 2f * orbit.pinchZoomSensitivity, orbit.IdealDistance, 3);
        }

        // Turning the music off on the settings screen silences it at once and is saved, and the sound
        // turned off and on again leaves it so; turning it on brings it back; after a restart with the
        // music off the main screen's music stays muted and silent.
        [Fact]
        public void MusicSettingIsSavedAndReadBackAfterARestart()
        {
            Settings s = Home();
            AudioSource playing = BGMManager.currentBgm.audioSrc;
            Assert.True(Harness.RunUntil(() => playing.isPlaying));
            Assert.False(playing.mute);
            Screens.Press("PlayerInfo");
            Screens.Press("HandleMusicToggle");
            Assert.True(playing.mute);
            Screens.Press("HandleSoundToggle");
            Screens.Press("HandleSoundToggle");
            Assert.True(playing.mute);
            Screens.Press("HandleMusicToggle");
            Assert.False(playing.mute);
            Screens.Press("HandleMusicToggle");
            Assert.Equal(0, PlayerPrefs.GetInt(GameSetting.MUSIC_OPEN));

            Home(s);
            Harness.RunUntil(() => false, 0.5f);
            AudioSource music = BGMManager.bgmMap["mainBGM"].audioSrc;
            Assert.True(music.mute);
            Assert.False(music.isPlaying);
        }

        // An error line goes to the log file; at the next start the file is posted to the settings'
        // url, where the server stand-in prints it, and removed.
        [Fact]
        public void ErrorLineIsWrittenThenPostedToTheServerAtTheNextStart()
        {
            Settings s = Home();
            Debug.LogError("fault in the engine room");
            string file = Path.Combine(Engine.PersistentDataPath, "AMG1_" + PlayerPrefs.GetString(Tag.USER_ID));
            Assert.True(Harness.RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("fault in the engine room")));

            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                Home(s);
                Assert.True(Harness.RunUntil(() => printed.ToString().Contains("fault in the engine room")));
            }
            finally { Console.SetOut(console); }
            Assert.Contains("fileName: AMG1_", printed.ToString());
            Assert.True(Harness.RunUntil(() => !File.Exists(file) || !File.ReadAllText(file).Contains("fault in the engine room")));
        }

        // SceneLoader switches its parts on and calls back; SceneBehaviour builds the stars of `scene`; the shipyard's
        // HUD panel is bound and placed; a dialog raises the UI camera and puts it back; the test scene runs.
        [Fact]
        public void SceneHelpersDoTheirWorkAndCallBack()
        {
            SceneLoader.loadStep = 0;
            bool loaded = false;
            SceneLoader.sceneLoadOverEvent = () => loaded = GameObject.Find("OutLog") != null && GameObject.Find("SceneBehaviour") != null;
            Home();
            Assert.True(Harness.RunUntil(() => loaded));
            SceneLoader.sceneLoadOverEvent = null;
            Assert.Equal(new short[] { 1, 2, 3 }, UnityEngine.Object.FindObjectOfType<SceneBehaviour>().GetComponentsInChildren<StarBehaviour>(true).Select(x => x.sid));

            BuildingBehaviour yard = GameObject.Find("bld_shipyard(Clone)").GetComponent<BuildingBehaviour>();
            Assert.Equal("MainScreen", yard.unitInfo.uiObj.transform.parent.name);
            Assert.Equal("LV-1", yard.unitInfo.uiObj.FindChild("level").GetComponent<UILabel>().text);

            Camera ui = NGUITools.FindCameraForLayer(8);
            ui.depth = 5;
            UIManager.popDialog("x");
            Assert.Equal(100, ui.depth);
            GameObject.Find("POP_Dialog(Clone)").GetComponent<Dialog_View>().hide();
            Assert.Equal(5, ui.depth);

            Application.LoadLevel("tests");
            Harness.RunUntil(() => false, 0.2f);
            GameObject.Find("btnNext").SendMessage("OnClick");
            Engine.Advance(3f);
            Assert.True(Harness.RunUntil(() => Harness.Logged("--startTest--")));
            Assert.True(Harness.Logged("Load sample=sample.ammo"));
            Assert.Equal("Tutorial4", GameObject.Find("keylable").GetComponent<UILabel>().text);
            BattleScene.sceneState = BattleScene.BattleState.BATTLE_END;   // BattleTest's war game, a static
        }
    }
}
