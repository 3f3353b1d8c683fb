// Jobs E1-E6: time events, tutorial triggers, orbit camera, music settings, error log upload and the
// scene helpers, each from the start (scene 0, login, the universe) against the server stand-in.
using System;
using System.IO;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EngineJobsTests
    {
        // E2: the timer Client starts in scene 0 runs a time event's end action once its time is over.
        [Fact]
        public void TimeEventEndsOnTheTimerStartedWithTheGame()
        {
            Harness.Start();
            Assert.True(Harness.RunUntil(() => Application.loadedLevelName == "login"));
            bool over = false;
            TimeEventManager.DelyAction(60f, () => over = true);
            Harness.RunUntil(() => over, 0.3f);
            Assert.False(over);
            Engine.Advance(60f);
            Assert.True(Harness.RunUntil(() => over, 1f));
        }
    }
}
