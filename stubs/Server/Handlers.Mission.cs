// Stand-in for the game's servers: the mission screen's requests (claim a finished mission's award
// 3016/1 -> 1090, replace a side mission by another 3016/2 -> 1091), a mission's new progress (1089)
// when the colony ship launches (51), the war game is won or a defence layout with defenders is
// saved (101), and the typed push of mission progress (1089).
using System;
using System.Collections.Generic;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // Claim a finished mission: its coins, metal, crystal and exp are given (1090 with the new
        // totals, then the level and exp 1049), and the missions that waited for it open (1089).
        [Msg(3016, 1)]
        static void MissionClaim(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            PlayerState p = s.player;
            Mission m = SampleFactory.missionSample.get(sid) as Mission;
            int value;
            if (p == null || m == null || !p.missions.TryGetValue(sid, out value) || value < m.needValue)
            {
                Refuse(s, 1090, "not_achieve_goal");
                return;
            }
            p.missions.Remove(sid);
            p.coin += m.coin; p.metal += m.metal; p.crystal += m.crystal;
            p.AddExp(m.exp);
            ByteBuffer b = Reply(1090);
            b.writeBool(true);
            b.writeShort(sid);
            b.writeInt(Award.A_COIN | Award.A_METAL | Award.A_CRYSTAL);
            b.writeInt(p.coin); b.writeInt(p.metal); b.writeInt(p.crystal);
            s.Send(b);
            BldExp(s);
            ServerHost.Log(p.userId + " claims the award of mission " + sid + ": " + m.coin + " coins, " + m.metal + " metal, "
                + m.crystal + " crystal, " + m.exp + " exp");
            foreach (Mission next in SampleFactory.missionSample.Cast<Mission>().Where(x => x.preAchSid == sid))
            {
                p.missions[next.sid] = 0;
                SendMission(s, next.sid);
            }
        }

        // Replace a side mission by the first other one of its type the player does not hold, at no
        // progress -> 1091.
        [Msg(3016, 2)]
        static void MissionReplace(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            PlayerState p = s.player;
            Mission m = p != null && p.missions.ContainsKey(sid) ? SampleFactory.missionSample.get(sid) as Mission : null;
            Mission next = m == null || !PlayerState.Replaceable(m) ? null
                : SampleFactory.missionSample.Cast<Mission>().FirstOrDefault(x => x.type == m.type && !p.missions.ContainsKey(x.sid));
            if (next == null)
            {
                Refuse(s, 1091, m == null ? "No such mission." : !PlayerState.Replaceable(m) ? "This mission cannot be replaced." : "No other mission to take its place.");
                return;
            }
            p.missions.Remove(sid);
            p.missions[next.sid] = 0;
            ByteBuffer b = Reply(1091);
            b.writeBool(true);
            b.writeShort(sid);
            p.WriteMission(b, next.sid);
            s.Send(b);
            ServerHost.Log(p.userId + " replaces mission " + sid + " by " + next.sid);
        }

        // A held mission's progress, at most its goal -> 1089.
        static void MissionProgress(Session s, short sid, int value)
        {
            if (s.player == null || !s.player.missions.ContainsKey(sid)) return;
            s.player.missions[sid] = Math.Min(value, ((Mission)SampleFactory.missionSample.get(sid)).needValue);
            SendMission(s, sid);
        }

        static void SendMission(Session s, short sid)
        {
            ByteBuffer b = Reply(1089);
            s.player.WriteMission(b, sid);
            s.Send(b);
        }

        // push 1089 <sid>=<value>...: mission progress of the players logged in who hold it.
        static string PushMissions(ServerHost server, string[] a)
        {
            Dictionary<short, int> progress = new Dictionary<short, int>();
            foreach (string arg in a.Skip(2))
            {
                string[] kv = arg.Split('=');
                short sid; int value;
                if (kv.Length != 2 || !short.TryParse(kv[0], out sid) || !(SampleFactory.missionSample.get(sid) is Mission) || !int.TryParse(kv[1], out value))
                    return "push 1089 <mission sid>=<value>...";
                progress[sid] = value;
            }
            if (progress.Count == 0) return "push 1089 <mission sid>=<value>...";
            int sent = 0;
            lock (server.world)
            {
                foreach (Session s in Sessions(server))
                {
                    List<short> held = progress.Keys.Where(sid => s.player.missions.ContainsKey(sid)).ToList();
                    foreach (short sid in held) MissionProgress(s, sid, progress[sid]);
                    if (held.Count > 0) sent++;
                }
            }
            return "pushed 1089 to " + sent + " player(s)";
        }
    }
}
