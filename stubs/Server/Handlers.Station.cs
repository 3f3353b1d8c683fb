// Stand-in for the game's servers: the colony station requests of the start (launch the colony
// ship 3002/4, start the game 3002/5) and the refinery resource refresh (3010/11).
using System;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // Launch the colony ship of a free station: it becomes the home station -> 1074.
        [Msg(3002, 4)]
        static void LaunchColonyShip(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            StationState station = s.player == null ? null : s.player.Station(uid);
            ByteBuffer b = Reply(1074);
            b.writeBool(station != null && station.state == ColonizeStation.State.FREE);
            if (station != null && station.state == ColonizeStation.State.FREE)
            {
                station.state = ColonizeStation.State.DEFEND_HOME;
                MissionProgress(s, 51, 1);
                b.writeInt(uid);
                ServerHost.Log(s.player.userId + " launched the colony ship of station " + uid);
            }
            s.Send(b);
        }

        // Start the game once the commander has a name -> 1095.
        [Msg(3002, 5)]
        static void StartGame(Session s, ByteBuffer d)
        {
            ByteBuffer b = Reply(1095);
            b.writeBool(s.player != null && s.player.roleName != "");
            s.Send(b);
            if (s.player != null) ServerHost.Log(s.player.userId + " starts the game");
        }

        // Resources waiting in a station's refineries -> 1055: station uid, then each refinery's
        // type and count (PlayerState.Output).
        [Msg(3010, 11)]
        static void RefreshResources(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            StationState station = s.player == null ? null : s.player.Station(uid);
            ByteBuffer b = Reply(1055);
            b.writeInt(uid);
            if (station != null)
            {
                b.writeByte_((byte)station.refineries.Count);
                foreach (RefineryState r in station.refineries)
                {
                    b.writeByte_(((Building)SampleFactory.buildingSample.get(r.sid)).type);
                    b.writeInt(PlayerState.Output(r));
                }
            }
            s.Send(b);
        }
    }
}
