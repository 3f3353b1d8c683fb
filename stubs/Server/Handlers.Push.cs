// Stand-in for the game's servers: messages the server sends unasked, typed at the server console as
// push <id> <args...> and sent to every connected game client.
using System;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // push 3002 <text> | 3003 <type> <text> | 3004 <text> | 1231 <url> <email> |
        // 1233 coin=N metal=N crystal=N score=N merit=N energy=N act=N | 1152, 1125, 1151, 2057 (Handlers.Social.cs) |
        // 1010 <sender>|<title>|<text>[|<coins>], 1071 <sid>=<value>... (Handlers.Commander.cs) |
        // 1049 <exp>, 1230, 1032 <pipeline>, 1047, 1048, 1050 <station uid>, 1062, 1088 (Handlers.Buildings.cs) |
        // 1080 <repair seconds> (Handlers.Ships.cs) | 1130 [count] (Handlers.Battle.cs) | 1089 <sid>=<value>... (Handlers.Mission.cs)
        public static string Push(ServerHost server, string[] a)
        {
            short id;
            if (!short.TryParse(a[1], out id)) return "push: no message id " + a[1];
            string rest = string.Join(" ", a.Skip(2));
            ByteBuffer b = Reply(id);
            switch (id)
            {
                case 3002:
                case 3004:
                    b.writeUTF(rest);
                    break;
                case 3003:
                    byte type;
                    if (a.Length < 3 || !byte.TryParse(a[2], out type)) return "push 3003 <type> <text> (type 1: quit, 2: plain)";
                    b.writeByte_(type);
                    if (type == 1 || type == 2) b.writeUTF(string.Join(" ", a.Skip(3)));
                    break;
                case 1231:
                    if (a.Length < 4) return "push 1231 <url> <email>";
                    b.writeUTF(a[2]);
                    b.writeUTF(a[3]);
                    break;
                case 1233:
                    return PushAward(server, a.Skip(2).ToArray());
                case 1130:
                    return PushSupport(server, a);
                case 1125: case 1151: case 1152: case 2057:
                    return PushSocial(server, id, a);
                case 1010: case 1071:
                    return PushCommander(server, id, a);
                case 1049: case 1230: case 1032: case 1047: case 1048: case 1050: case 1062: case 1088:
                    return PushState(server, id, a);
                case 1025: case 1136: case 1211: case 1254: case 1258: case 1259: case 1262: case 1217:
                    return PushSlg(server, id, a);
                case 1080:
                    return PushShips(server, a);
                case 1089:
                    return PushMissions(server, a);
                default:
                    return "push: 1025, 1136, 1211, 1217, 1254, 1258, 1259, 1262 (Handlers.Slg.cs), 3002, 3003, 3004, 1231, 1233, 1152, 1125, 1151, 2057, 1010, 1071, 1049, 1230, 1032, 1047, 1048, 1050, 1062, 1088, 1080 <repair seconds> (Handlers.Ships.cs) or 1089 <mission sid>=<value>... (Handlers.Mission.cs)";
            }
            server.Broadcast(b);
            return "pushed " + id + " to " + GameClients(server) + " client(s)";
        }

        static int GameClients(ServerHost server)
        {
            lock (server.sessions) return server.sessions.Count(x => x.isGame);
        }

        // The amounts are granted: each logged-in player gets them added, and the award carries the
        // new totals, which the client sets (Award.refushPlayer).
        static string PushAward(ServerHost server, string[] args)
        {
            string[] names = { "coin", "metal", "crystal", "score", "merit", "energy", "act" };
            int[] add = new int[names.Length];
            foreach (string arg in args)
            {
                string[] kv = arg.Split('=');
                int i = Array.IndexOf(names, kv[0]);
                if (kv.Length != 2 || i < 0 || !int.TryParse(kv[1], out add[i])) return "push 1233 " + string.Join("=N ", names) + "=N";
            }
            int flags = 0;
            for (int i = 0; i < names.Length; i++) if (args.Any(x => x.StartsWith(names[i] + "="))) flags |= 1 << i;
            if (flags == 0) return "push 1233: give at least one of " + string.Join(", ", names);
            int sent = 0;
            lock (server.world)
            {
                Session[] list;
                lock (server.sessions) list = server.sessions.Where(x => x.isGame && x.player != null).ToArray();
                foreach (Session s in list)
                {
                    PlayerState p = s.player;
                    p.coin += add[0]; p.metal += add[1]; p.crystal += add[2]; p.score += add[3];
                    p.corpsMerit += add[4]; p.energy += add[5]; p.slgEnergy += add[6];
                    if (add[3] != 0) p.honorSid = PlayerState.HonorOf(p.score);
                    ByteBuffer b = Reply(1233);
                    b.writeInt(flags);
                    if ((flags & Award.A_COIN) != 0) b.writeInt(p.coin);
                    if ((flags & Award.A_METAL) != 0) b.writeInt(p.metal);
                    if ((flags & Award.A_CRYSTAL) != 0) b.writeInt(p.crystal);
                    if ((flags & Award.A_SCORE) != 0) { b.writeShort((short)p.score); b.writeShort(p.honorSid); }
                    if ((flags & Award.A_MERIT) != 0) b.writeInt(p.corpsMerit);
                    if ((flags & Award.A_ENERGY) != 0) b.writeInt(p.energy);
                    if ((flags & Award.A_CORPSWAR_ACT) != 0) b.writeInt(p.slgEnergy);
                    s.Send(b);
                    sent++;
                }
            }
            return "pushed 1233 to " + sent + " player(s)";
        }
    }
}
