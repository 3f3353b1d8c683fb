// The platform hand-shake, the guest login and the account login, pressed on the login
// screen as a player would, against the server stand-in started in this process on free ports.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Server;
using TorleVan.Net;
using TorleVan.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests : IDisposable
    {
        ServerHost server;

        // A free port below the range the system gives outgoing connections, so that no client socket of
        // the test processes running beside this one takes it before the server binds it.
        public static int FreePort()
        {
            while (true)
            {
                int port = System.Random.Shared.Next(20000, 32000);
                try
                {
                    TcpListener l = new TcpListener(IPAddress.Loopback, port);
                    l.Start();
                    l.Stop();
                    return port;
                }
                catch (SocketException) { }
            }
        }

        // Starts the game, then the server on the centre port the game's settings name (after the
        // game, so that the server finds the tables scene 0 loaded).
        public static ServerHost StartGameAndServer(Host.Settings s = null, Config config = null)
        {
            s = s ?? Harness.NewSettings();
            s.centrePort = FreePort();
            Harness.Start(s);
            config = config ?? new Config();
            config.centrePort = s.centrePort;
            config.gamePort = FreePort();
            config.logPort = FreePort();
            ServerHost server = new ServerHost(config);
            server.Start();
            return server;
        }

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        [Fact]
        public void PlatformHandshakeConnectsToTheCentreServer()
        {
            server = StartGameAndServer();
            Assert.True(Harness.RunUntil(() => GameTcpClient.isConnected() && server.sessions.Any(x => !x.isGame)));
            Assert.Equal(AccountType.googlePlay, GameComponent.PLATFORM_TYPE);
            Assert.Equal(server.config.centrePort.ToString(), GameTcpClient.port);
        }

        [Fact]
        public void GuestLoginGetsAnIdThenItsPlayer()
        {
            server = StartGameAndServer();
            Assert.True(Harness.RunUntil(() => GameTcpClient.isConnected()));
            Host.Screens.Press("TouristLogin");
            Assert.True(Harness.RunUntil(() => PlayerPrefs.GetString(Tag.TMP_USER_ID) != ""));
            string guest = PlayerPrefs.GetString(Tag.TMP_USER_ID);
            Host.Screens.Press("LoginTmpUser");
            Assert.True(Harness.RunUntil(() => Player.player != null));
            Assert.Equal(guest, Client.LOGIN_USERID);
            Assert.Equal(guest, Player.player.UserId);
            Assert.Equal(5000, Player.player.Metal);
            Assert.Equal(9, Player.player.Buildings.Count);
            Assert.Equal(2, Player.player.ColonizeStationList[0].buildings.Count);
            Assert.False(Harness.Logged("Player record"));
        }

        [Fact]
        public void AccountLoginIsToldToUpdateThenSentToTheGameServer()
        {
            Warning_Model.APPURL = "";
            server = StartGameAndServer(config: new Config { minVersion = "1.0" });
            Assert.True(Harness.RunUntil(() => GameTcpClient.isConnected()));
            Host.Screens.Press("SocialLogin");
            Assert.True(Harness.RunUntil(() => Warning_Model.APPURL == server.config.appUrl));
            server.config.minVersion = "0.0";
            Assert.True(Harness.RunUntil(() => Client.LOGIN_USERID == Host.App.settings.accountId));
            Assert.Equal("EN", server.sessions.First(x => !x.isGame).lang);
        }
    }
}
