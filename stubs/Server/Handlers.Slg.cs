// Stand-in for the game's servers: the SLG map of the corps (NetTag.SLG 3022 and its Guild sub-codes),
// its alliances (MessageID.CG_CORPS), chat (NetTag.CHAT, NetTag.ZONE), shared replays
// (MessageID.CG_CORPSV1), the season's end, and the pushes typed at the server console for the star
// map, the corps and the SLG map (push 1025, 1136, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // push 1025 <sid> <reoccupy 0|1> [<refresh seconds>]: a field star's state, to whoever holds it |
        // push 1136 <commander> <corps name>: the commander applies to the corps, its members hear of it |
        // push 1211 [<season seconds>]: the SLG season ends | push 1217 <corps>|<target corps or ->: the
        // corps builds a star string toward the target (or gives it up), heard by everyone on the map |
        // push 1262 <master corps>|<corps>: the master corps asks the other into its alliance, whose
        // members get the alliance list again | push 1254 <text>: a system message to every corps |
        // push 1258 <commander> lock|unlock, push 1259 <commander> <hp>: another attacker locks or
        // damages that commander's station, heard by whoever watches its planet.
        public static string PushSlg(ServerHost server, short id, string[] a)
        {
            World w = server.world;
            if (id == 1025)
            {
                short sid;
                FieldStar star = a.Length > 3 && short.TryParse(a[2], out sid) ? SampleFactory.fieldStarSample.get(sid) as FieldStar : null;
                if (star == null) return "push 1025 <sid> <reoccupy 0|1> [<refresh seconds>]";
                int refresh = a.Length > 4 ? int.Parse(a[4]) : 0;
                int n = 0;
                foreach (Session x in Sessions(server).Where(x => x.player.fieldStars.Contains(star.sid)))
                {
                    ByteBuffer b = Reply(MessageID.GC_FIELD_STAR_REFRESH);
                    b.writeShort(star.sid); b.writeBool(a[3] == "1"); b.writeByte_(x.player.StarScore(star.sid));
                    b.writeInt(star.metalReward); b.writeInt(star.crystalReward);
                    b.writeBool(refresh > 0);
                    if (refresh > 0) new Countdown(refresh, refresh).Write(b);
                    x.Send(b);
                    n++;
                }
                return "pushed 1025 to " + n + " client(s)";
            }
            if (id == 1136)
            {
                PlayerState p = a.Length > 3 ? w.players.Values.FirstOrDefault(x => x.roleName == a[2]) : null;
                CorpsState c = p == null ? null : w.Corps.Values.FirstOrDefault(x => x.name == string.Join(" ", a.Skip(3)));
                if (c == null || p.corps != null) return "push 1136 <commander without a corps> <corps name>";
                if (!c.applies.Any(m => m.player == p)) c.applies.Add(new MemberState { player = p });
                int n = 0;
                foreach (Session x in Sessions(server).Where(x => x.player.corps == c))
                {
                    ByteBuffer b = Reply(1136);
                    x.player.WriteCorps(b);
                    x.Send(b);
                    n++;
                }
                return p.roleName + " applies to " + c.name + "; pushed 1136 to " + n + " client(s)";
            }
            if (id == 1211) return PushSeasonEnd(server, a);
            if (id == 1217)
            {
                string[] names = string.Join(" ", a.Skip(2)).Split('|');
                CorpsState c = w.Corps.Values.FirstOrDefault(x => x.name == names[0]), to = names.Length < 2 ? null : w.Corps.Values.FirstOrDefault(x => x.name == names[1]);
                if (c == null || (to == null && (names.Length < 2 || names[1] != "-")) || to == c) return "push 1217 <corps>|<target corps or ->";
                DropString(null, server, c);
                if (to != null)
                {
                    c.target = to.uid;
                    c.stringBuild = new Countdown(20, 20);
                    StringChange(null, server, c, to, true, 1);
                }
                return c.name + (to == null ? " gives up its target" : " builds a star string toward " + to.name) + "; pushed 1217";
            }
            if (id == (short)NetTag.SLG_GET_LEAGUE_LIST)
            {
                string[] names = string.Join(" ", a.Skip(2)).Split('|');
                CorpsState m = w.Corps.Values.FirstOrDefault(x => x.name == names[0]), c = names.Length < 2 ? null : w.Corps.Values.FirstOrDefault(x => x.name == names[1]);
                if (m == null || c == null || m.master != m.uid || c.master != c.uid || c == m) return "push 1262 <master corps>|<corps leading its own alliance>";
                if (!m.invites.Contains(c.uid)) m.invites.Add(c.uid);
                List<Session> on = Sessions(server).Where(x => x.player.corps == c).ToList();
                foreach (Session x in on) SendLeague(x);
                return m.name + " asks " + c.name + " into its alliance; pushed 1262 to " + on.Count + " client(s)";
            }
            if (id == (short)NetTag.GET_SYSTEM_MSG_SC)
            {
                string text = string.Join(" ", a.Skip(2));
                foreach (CorpsState c in w.Corps.Values) Keep(c.system, new SlgLine { text = text });
                ByteBuffer b = Reply(id);
                b.writeInt(0); b.writeUTF(text);
                List<Session> on = Sessions(server).Where(x => x.player.corps != null).ToList();
                foreach (Session x in on) x.Send(b);
                return "pushed " + id + " to " + on.Count + " client(s)";
            }
            if (id == (short)NetTag.SLG_ON_LOCKED || id == (short)NetTag.SLG_MEMBER_HP_UPDATE)
            {
                PlayerState p = a.Length > 3 ? w.players.Values.FirstOrDefault(x => x.roleName == a[2]) : null;
                MemberState m = p == null || p.corps == null ? null : p.corps.Member(p);
                int hp = 0;
                if (m == null || (id == (short)NetTag.SLG_MEMBER_HP_UPDATE && !int.TryParse(a[3], out hp))) return "push " + id + " <commander in a corps> " + (hp == 0 ? "lock|unlock" : "<hp>");
                if (id == (short)NetTag.SLG_ON_LOCKED) SlgLock(server, p.corps, m, a[3] == "lock" ? "npc" : "");
                else SlgHp(server, p.corps, m, hp);
                return "pushed " + id + " to the clients watching " + p.corps.name;
            }
            return null;
        }

        static List<Session> Sessions(ServerHost server)
        {
            lock (server.sessions) return server.sessions.Where(x => x.isGame && x.player != null).ToList();
        }

        // Enter the map -> 1204 (size), 1232 (every corps sector as the player's corps sees it), then the
        // lines (1209), the SLG energy (1250) and the corps' tags (1265).
        [Msg(3022, 2)]
        static void SlgMap(Session s, ByteBuffer d)
        {
            CorpsState mine = s.player.corps;
            ByteBuffer b = Reply(1204);
            b.writeBool(mine != null);
            if (mine == null)
            {
                s.Send(b);
                return;
            }
            b.writeShort(World.MapX); b.writeShort(World.MapY);
            s.Send(b);
            b = Reply(1232);
            b.writeBool(true);
            b.writeShort((short)s.World.Corps.Count);
            foreach (CorpsState c in s.World.Corps.Values) s.World.WriteUnit(b, c, mine);
            s.Send(b);
            SendLines(s);
            SendSlgEnergy(s);
            s.Send(TagsReply(mine));
        }

        // 1265: the corps' tags (corps id, state); the SLG screen numbers them.
        static ByteBuffer TagsReply(CorpsState c)
        {
            ByteBuffer b = Reply((short)NetTag.SLG_REFRESH_ICON);
            b.writeByte_((byte)c.tags.Count);
            foreach (KeyValuePair<string, TagState> t in c.tags) { b.writeUTF(t.Key); b.writeByte_(t.Value.state); }
            return b;
        }

        static void SendSlgEnergy(Session s)
        {
            Countdown next = s.player.SlgEnergy();
            ByteBuffer b = Reply((short)NetTag.SLG_ENERGY_REFRESH);
            b.writeByte((sbyte)s.player.slgEnergy);
            next.Write(b);
            s.Send(b);
        }

        // 1209: the corps' own target (with its string's countdown while it is built), then for every
        // other corps with another target an attack or string line to it, and the corps aiming at the
        // player's as lines under attack.
        static void SendLines(Session s)
        {
            CorpsState mine = s.player.corps;
            ByteBuffer b = Reply(1209);
            b.writeBool(mine.target != "");
            if (mine.target != "")
            {
                b.writeUTF(mine.target);
                b.writeBool(StringBuilding(mine));
                if (StringBuilding(mine)) mine.stringBuild.Write(b);
            }
            List<CorpsState> others = s.World.Corps.Values.Where(c => c != mine && c.target != mine.uid && s.World.CorpsOf(c.target) != null).ToList();
            List<CorpsState> attackers = s.World.Corps.Values.Where(c => c.target == mine.uid).ToList();
            b.writeShort((short)(others.Count + 1));
            foreach (CorpsState c in others)
            {
                b.writeUTF(c.uid); b.writeShort(1);
                b.writeUTF(c.target); b.writeInt(StringBuilding(c) ? 0 : 1); b.writeInt(StringBuilding(c) ? 1 : 0);
                b.writeShort(0);
            }
            b.writeUTF(mine.uid); b.writeShort(0);
            b.writeShort((short)attackers.Count);
            foreach (CorpsState c in attackers) { b.writeUTF(c.uid); b.writeInt(1); }
            s.Send(b);
        }

        static bool StringBuilding(CorpsState c)
        {
            return c.stringBuild != null && c.stringBuild.Remain > 0;
        }

        const int SlgKeep = 30;

        static CorpsState Mine(Session s)
        {
            return s.player == null ? null : s.player.corps;
        }

        static bool LeadsOrDeputy(Session s)
        {
            MemberState m = Mine(s) == null ? null : Mine(s).Member(s.player);
            return m != null && (m.position == 1 || m.position == 2);
        }

        static void SlgSend(Session s, ByteBuffer b, Func<PlayerState, bool> who)
        {
            SlgSend(s.Server, b, who);
        }

        static void SlgSend(ServerHost server, ByteBuffer b, Func<PlayerState, bool> who)
        {
            foreach (Session x in Sessions(server)) if (who(x.player)) x.Send(b);
        }

        static void Keep(List<SlgLine> lines, SlgLine line)
        {
            lines.Insert(0, line);
            if (lines.Count > SlgKeep) lines.RemoveAt(SlgKeep);
        }

        // A line of the corps' log, heard by its members online (GET_SYSTEM_MSG_SC: seconds ago, text).
        static void SlgSystem(Session s, CorpsState c, string text)
        {
            Keep(c.system, new SlgLine { text = text });
            ByteBuffer b = Reply((short)NetTag.GET_SYSTEM_MSG_SC);
            b.writeInt(0); b.writeUTF(text);
            SlgSend(s, b, p => p.corps == c);
        }

        static CorpsBase BaseOf(CorpsState c)
        {
            return (CorpsBase)SampleFactory.corpsBaseSample.get(c.baseSid);
        }

        // The chance in % the alliance of a wins against that of b: 50, and 10 more a station ahead.
        static int WinPercent(World w, CorpsState a, CorpsState b)
        {
            Func<CorpsState, int> up = c => w.Corps.Values.Where(x => x.master == c.master).Sum(x => x.members.Count(m => m.hp > 0));
            return Math.Max(5, Math.Min(95, 50 + 10 * (up(a) - up(b))));
        }

        // The attack box of a corps tapped on the map (Guild.SLG_GET_ATTACK_STATUS) -> SLG_CORPS_HP_UPDATE
        // (its stations' hp), SLG_ATK_PERCENT (the planets' attack, armour and energy bonuses, the share of
        // its stations down and of its hp lost, the chance to win in %).
        [Msg((short)NetTag.SLG, Guild.SLG_GET_ATTACK_STATUS)]
        static void AttackStatus(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s), c = s.World.CorpsOf(Str(d));
            ByteBuffer b = Reply((short)NetTag.SLG_CORPS_HP_UPDATE);
            b.writeBool(mine != null && c != null);
            if (mine == null || c == null)
            {
                b.writeUTF("No such corps.");
                s.Send(b);
                return;
            }
            int hp = c.members.Sum(m => m.hp), max = c.members.Sum(m => m.hpMax);
            b.writeUTF(c.uid); b.writeInt(hp); b.writeInt(max);
            s.Send(b);
            b = Reply((short)NetTag.SLG_ATK_PERCENT);
            b.writeFloat(BaseOf(mine).atkFactor); b.writeFloat(BaseOf(c).armorFactor); b.writeFloat(BaseOf(mine).actRecoverFactor);
            b.writeFloat((float)c.members.Count(m => m.hp <= 0) / c.members.Count); b.writeFloat(1 - (float)hp / max);
            b.writeInt(WinPercent(s.World, mine, c));
            s.Send(b);
        }

        // The corps aiming at a corps of the player's side (Guild.SLG_UNDERATTACK_CORPS_LIST) ->
        // SLG_UNDERATTACK_CORPS_LIST_UPDATE: each with its members against the stations still up.
        [Msg((short)NetTag.SLG, Guild.SLG_UNDERATTACK_CORPS_LIST)]
        static void UnderAttack(Session s, ByteBuffer d)
        {
            CorpsState c = s.World.CorpsOf(Str(d));
            if (c == null) return;
            List<CorpsState> foes = s.World.Corps.Values.Where(x => x.target == c.uid).ToList();
            ByteBuffer b = Reply((short)NetTag.SLG_UNDERATTACK_CORPS_LIST_UPDATE);
            b.writeUTF(c.uid); b.writeByte_((byte)foes.Count);
            foreach (CorpsState f in foes) { b.writeUTF(f.uid); b.writeByte((sbyte)f.members.Count); b.writeByte((sbyte)c.members.Count(m => m.hp > 0)); }
            s.Send(b);
        }

        // 1217 to everyone else on the map: a string (or attack) line from one corps to another, added
        // (change > 0) or taken away (change < 0).
        static void StringChange(Session s, CorpsState from, CorpsState to, bool isString, sbyte change)
        {
            StringChange(s, s.Server, from, to, isString, change);
        }

        static void StringChange(Session s, ServerHost server, CorpsState from, CorpsState to, bool isString, sbyte change)
        {
            ByteBuffer b = Reply(1217);
            b.writeShort_(1);
            b.writeUTF(from.uid); b.writeUTF(to.uid); b.writeBool(isString); b.writeByte(change);
            foreach (Session x in Sessions(server)) if (x != s && x.player.corps != null) x.Send(b);
        }

        // Aim the corps at another (Guild.SLG_CONSTRUCT_STAR_STRING; leader or deputy, not at its own
        // alliance) -> SLG_SET_TARGET with the string's countdown, 20 s a cell away; the others on the
        // map see the string (1217), the corps sees its target through the fog (1226) and its log tells.
        [Msg((short)NetTag.SLG, Guild.SLG_CONSTRUCT_STAR_STRING)]
        static void ConstructString(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s), c = s.World.CorpsOf(Str(d));
            string error = mine == null ? "You are not in a corps." : !LeadsOrDeputy(s) ? "Only the leader or a deputy aims the corps."
                : c == null ? "No such corps." : c.master == mine.master ? "That corps is of your alliance." : null;
            ByteBuffer b = Reply((short)NetTag.SLG_SET_TARGET);
            b.writeBool(error == null);
            if (error != null)
            {
                b.writeUTF(error);
                s.Send(b);
                return;
            }
            DropString(s, mine);
            int secs = 20 * Math.Max(Math.Abs(c.x - mine.x), Math.Abs(c.y - mine.y));
            mine.target = c.uid;
            mine.stringBuild = new Countdown(secs, secs);
            b.writeUTF(c.uid);
            mine.stringBuild.Write(b);
            s.Send(b);
            StringChange(s, mine, c, true, 1);
            b = Reply(1226);
            b.writeUTF(c.uid); b.writeBool(true);
            SlgSend(s, b, p => p.corps == mine);
            SlgSystem(s, mine, s.player.roleName + " builds a star string toward " + c.name + ".");
        }

        // Give up the target (Guild.SLG_DESTROY_STAR_STRING): the client has cleared it already.
        [Msg((short)NetTag.SLG, Guild.SLG_DESTROY_STAR_STRING)]
        static void DestroyString(Session s, ByteBuffer d)
        {
            if (Mine(s) != null && LeadsOrDeputy(s)) DropString(s, Mine(s));
        }

        static void DropString(Session s, CorpsState mine)
        {
            DropString(s, s.Server, mine);
        }

        static void DropString(Session s, ServerHost server, CorpsState mine)
        {
            CorpsState old = server.world.CorpsOf(mine.target);
            if (old == null) return;
            StringChange(s, server, mine, old, StringBuilding(mine), -1);
            mine.target = "";
            mine.stringBuild = null;
        }

        // A corps' stations round its planet (3022/4) -> SLG_CLEAR_CORPS_DATA: locked, user, name,
        // colony station, place, hp. The player watches that planet until 3022/10 or 3022/9.
        [Msg(3022, 4)]
        static void CorpsStations(Session s, ByteBuffer d)
        {
            CorpsState c = s.World.CorpsOf(Str(d));
            if (c == null || s.player == null) return;
            s.player.slgWatching = c.uid;
            ByteBuffer b = Reply((short)NetTag.SLG_CLEAR_CORPS_DATA);
            b.writeUTF(c.uid); b.writeShort((short)c.members.Count);
            for (int i = 0; i < c.members.Count; i++)
            {
                MemberState m = c.members[i];
                double a = 2 * Math.PI * i / c.members.Count;
                b.writeBool(m.lockedBy != ""); b.writeUTF(m.player.userId); b.writeUTF(m.player.roleName);
                b.writeShort(m.player.stations.Count > 0 ? m.player.stations[0].sid : (short)811);
                b.writeFloat((float)(20 * Math.Cos(a))); b.writeFloat(0); b.writeFloat((float)(20 * Math.Sin(a)));
                b.writeInt(m.hp); b.writeInt(m.hpMax);
            }
            s.Send(b);
        }

        [Msg(3022, 10)]
        static void QuitPlanetView(Session s, ByteBuffer d)
        {
            if (s.player != null) s.player.slgWatching = "";
        }

        [Msg(3022, 9)]
        static void QuitSlgMap(Session s, ByteBuffer d)
        {
            if (s.player != null) s.player.slgWatching = "";
        }

        // To those watching the corps' planet: a station locked by an attacker or freed (SLG_ON_LOCKED),
        // its hp (SLG_MEMBER_HP_UPDATE).
        static void SlgLock(ServerHost s, CorpsState c, MemberState m, string by)
        {
            m.lockedBy = by;
            ByteBuffer b = Reply((short)NetTag.SLG_ON_LOCKED);
            b.writeUTF(c.uid); b.writeUTF(m.player.userId); b.writeBool(by != "");
            SlgSend(s, b, p => p.slgWatching == c.uid && p.userId != by);
        }

        static void SlgHp(ServerHost s, CorpsState c, MemberState m, int hp)
        {
            m.hp = Math.Max(0, Math.Min(m.hpMax, hp));
            ByteBuffer b = Reply((short)NetTag.SLG_MEMBER_HP_UPDATE);
            b.writeUTF(c.uid); b.writeUTF(m.player.userId); b.writeInt(m.hp); b.writeInt(m.hpMax);
            SlgSend(s, b, p => p.slgWatching == c.uid);
        }

        // Attack a station of the corps the player's string has reached (3006/19): one SLG energy; the
        // station is locked for the others -> 1207 with the SLG energy left and the station's defence.
        [Msg(3006, 19)]
        static void SlgAttack(Session s, ByteBuffer d)
        {
            string userId = Str(d);
            PlayerState p = s.player;
            CorpsState mine = Mine(s), c = mine == null ? null : s.World.CorpsOf(mine.target);
            MemberState m = c == null ? null : c.members.Find(x => x.player.userId == userId);
            p.SlgEnergy();
            string error = c == null || m == null ? "Build a star string to that corps first." : StringBuilding(mine) ? "The star string is not built yet."
                : m.hp <= 0 ? "target_is_destroy" : m.lockedBy != "" && m.lockedBy != p.userId ? "slg_target_is_lock"
                : p.slgEnergy <= 0 ? "Not enough SLG energy." : p.FleetShips() == 0 ? "no_battle_fleets" : null;
            if (error != null)
            {
                Refuse(s, 1207, error);
                return;
            }
            p.slgEnergy--;
            SlgLock(s.Server, c, m, p.userId);
            p.slgFight = NewFight(p, DynGalaxy_View.BattleMode.slg, m.player.Defence(s.World), m.player);
            p.slgTarget = m;
            ByteBuffer b = Reply(1207);
            b.writeBool(true); b.writeInt(p.slgFight.seed); b.writeInt(p.slgEnergy);
            b.writer.Write(p.slgFight.defenceBytes);
            s.Send(b);
        }

        // Back from an SLG battle (3006/20): the station is freed; had it fallen, its hp is gone, else it
        // lost what its guards lost. The attacker and the defender count the battle.
        [Msg(3006, 20)]
        static void SlgUnlock(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            MemberState m = p == null ? null : p.slgTarget;
            if (m == null || m.player.corps == null) return;
            Fight f = p.slgFight;
            p.slgTarget = null;
            p.slgFight = null;
            SlgLock(s.Server, m.player.corps, m, "");
            if (!f.started) return;
            MemberState me = Mine(s).Member(p);
            if (me != null) me.atk++;
            m.def++;
            int guards = Math.Max(1, f.defence.guards.Count);
            SlgHp(s.Server, m.player.corps, m, f.stationLost ? 0 : m.hp - m.hpMax * f.guardsLost.Count / guards / 2);
            if (m.hp == 0) SlgSystem(s, Mine(s), p.roleName + " has destroyed the station of " + m.player.roleName + ".");
        }

        // The SLG tabs: the corps' members with their battles (Guild.SLG_COMMAND_MEMBER_LIST) ->
        // SLG_UPDATE_CORPS_MEMBERS_DATA.
        [Msg((short)NetTag.SLG, Guild.SLG_COMMAND_MEMBER_LIST)]
        static void SlgMembers(Session s, ByteBuffer d)
        {
            CorpsState c = Mine(s);
            if (c == null) return;
            ByteBuffer b = Reply((short)NetTag.SLG_UPDATE_CORPS_MEMBERS_DATA);
            b.writeShort((short)c.members.Count);
            foreach (MemberState m in c.members)
            {
                b.writeUTF(m.player.roleName); b.writeShort(m.position); b.writeShort(m.player.honorSid);
                b.writeInt(m.atk); b.writeInt(m.def); b.writeInt(m.contribute);
            }
            s.Send(b);
        }

        // The alliance (Guild.SLG_COMMAND_LEAGUE_LIST) -> SLG_GET_LEAGUE_LIST: its share of the stations
        // up in %, its corps (the master flagged), then the invitations: those to the player's corps
        // (to answer), those it sent (flagged master, to take back).
        [Msg((short)NetTag.SLG, Guild.SLG_COMMAND_LEAGUE_LIST)]
        static void LeagueList(Session s, ByteBuffer d)
        {
            SendLeague(s);
        }

        static void SendLeague(Session s)
        {
            CorpsState mine = Mine(s);
            if (mine == null) return;
            World w = s.World;
            List<CorpsState> league = w.Corps.Values.Where(c => c.master == mine.master).ToList();
            List<CorpsState> asking = w.Corps.Values.Where(c => c.invites.Contains(mine.uid)).ToList();
            List<CorpsState> asked = mine.invites.Select(w.CorpsOf).Where(c => c != null).ToList();
            int up = w.Corps.Values.Sum(c => c.members.Count(m => m.hp > 0));
            ByteBuffer b = Reply((short)NetTag.SLG_GET_LEAGUE_LIST);
            b.writeInt(up == 0 ? 0 : 100 * league.Sum(c => c.members.Count(m => m.hp > 0)) / up);
            b.writeByte_((byte)league.Count);
            foreach (CorpsState c in league)
            {
                b.writeBool(c.uid == c.master); b.writeUTF(c.uid); b.writeUTF(c.name); b.writeByte((sbyte)c.icon); b.writeInt(c.color); b.writeFloat(c.honor);
            }
            b.writeByte_((byte)(asking.Count + asked.Count));
            foreach (CorpsState c in asking) { b.writeBool(false); b.writeUTF(c.uid); b.writeUTF(c.name); b.writeByte((sbyte)c.icon); b.writeInt(c.color); }
            foreach (CorpsState c in asked) { b.writeBool(true); b.writeUTF(c.uid); b.writeUTF(c.name); }
            s.Send(b);
        }

        // The leader of a master corps asks another master into its alliance
        // (Guild.SLG_CREATE_OR_UPDATE_ALLIANCE) -> SLG_ADD_MEMBER_TO_LEAGUE; up to MAX_ALLIACE_COUNT corps.
        [Msg((short)NetTag.SLG, Guild.SLG_CREATE_OR_UPDATE_ALLIANCE)]
        static void InviteToLeague(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s), c = s.World.CorpsOf(Str(d));
            string error = mine == null || mine.Member(s.player).position != 1 || mine.master != mine.uid ? "Only the leader of the alliance's master corps may ask."
                : c == null || c == mine ? "No such corps." : c.master == mine.master ? "That corps is of your alliance already."
                : c.master != c.uid ? "That corps is in another alliance." : mine.invites.Contains(c.uid) ? "That corps is asked already."
                : AllianceSize(s.World, mine) + AllianceSize(s.World, c) > Slg_Model.MAX_ALLIACE_COUNT ? "The alliance would be too large." : null;
            if (error == null)
            {
                mine.invites.Add(c.uid);
                SlgSystem(s, c, mine.name + " asks you into its alliance.");
            }
            LeagueAnswer(s, (short)NetTag.SLG_ADD_MEMBER_TO_LEAGUE, error);
        }

        static int AllianceSize(World w, CorpsState c)
        {
            return w.Corps.Values.Count(x => x.master == c.master);
        }

        static void LeagueAnswer(Session s, short id, string error)
        {
            ByteBuffer b = Reply(id);
            b.writeBool(error == null);
            if (error != null) b.writeUTF(error);
            s.Send(b);
            if (error == null) SendLeague(s);
        }

        // Take back an invitation the corps sent (Guild.SLG_MASTER_CANCEL) -> SLG_DEL_MEMBER_ON_LEAGUE.
        [Msg((short)NetTag.SLG, Guild.SLG_MASTER_CANCEL)]
        static void CancelInvite(Session s, ByteBuffer d)
        {
            string uid = Str(d);
            CorpsState mine = Mine(s);
            LeagueAnswer(s, (short)NetTag.SLG_DEL_MEMBER_ON_LEAGUE, mine != null && mine.invites.Remove(uid) ? null : "No such invitation.");
        }

        // Answer an invitation (Guild.SLG_JOIN_ALLIANCE, or MessageID.CG_CORPS Corps_ReplyInvite): the
        // leader of a master corps takes its alliance into the inviter's, which every client on the map
        // hears of (1213) and whose corps all see each other out of the fog (1226), or declines.
        [Msg((short)NetTag.SLG, Guild.SLG_JOIN_ALLIANCE)]
        static void JoinAlliance(Session s, ByteBuffer d)
        {
            LeagueAnswer(s, (short)NetTag.SLG_DEL_MEMBER_ON_LEAGUE, ReplyInvite(s, Str(d), d.readBool()));
        }

        [Msg(MessageID.CG_CORPS, (int)CorpsType.Corps_ReplyInvite)]
        static void AnswerInvite(Session s, ByteBuffer d)
        {
            string uid = Str(d);
            string error = ReplyInvite(s, uid, d.readBool());
            if (error != null) Warn(s, error);
            SendLeague(s);
        }

        static string ReplyInvite(Session s, string uid, bool accept)
        {
            CorpsState mine = Mine(s), m = s.World.CorpsOf(uid);
            if (mine == null || m == null || !m.invites.Contains(mine.uid)) return "No such invitation.";
            if (mine.Member(s.player).position != 1) return "Only the leader answers for the corps.";
            m.invites.Remove(mine.uid);
            if (!accept) return null;
            if (m.master != m.uid || mine.master != mine.uid) return "The alliances have changed.";
            if (AllianceSize(s.World, mine) + AllianceSize(s.World, m) > Slg_Model.MAX_ALLIACE_COUNT) return "The alliance would be too large.";
            foreach (CorpsState c in s.World.Corps.Values.Where(c => c.master == mine.uid).ToList()) c.master = m.uid;
            mine.parent = m.uid;
            if (mine.target == m.uid) DropString(s, mine);
            ByteBuffer b = Reply(1213);
            b.writeUTF(mine.uid); b.writeUTF(m.uid); b.writeUTF(m.name);
            SlgSend(s, b, p => p.corps != null);
            List<CorpsState> league = s.World.Corps.Values.Where(c => c.master == m.uid).ToList();
            foreach (CorpsState c in league)
            {
                b = Reply(1226);
                b.writeUTF(c.uid); b.writeBool(true);
                SlgSend(s, b, p => league.Contains(p.corps));
            }
            SlgSystem(s, m, mine.name + " has joined the alliance.");
            SlgSystem(s, mine, mine.name + " has joined the alliance of " + m.name + ".");
            return null;
        }

        // A leader or deputy tags a corps outside the alliance (Guild.SLG_BUFLD_ATTACK: corps, state) ->
        // SLG_UPDATE_ICON to the corps' members.
        [Msg((short)NetTag.SLG, Guild.SLG_BUFLD_ATTACK)]
        static void TagCorps(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s), c = s.World.CorpsOf(Str(d));
            byte state = d.readByte_();
            string error = mine == null || !LeadsOrDeputy(s) ? "Only the leader or a deputy gives orders." : c == null ? "No such corps."
                : c.master == mine.master ? "That corps is of your alliance." : null;
            ByteBuffer b = Reply((short)NetTag.SLG_UPDATE_ICON);
            b.writeBool(error == null);
            if (error != null)
            {
                b.writeUTF(error);
                s.Send(b);
                return;
            }
            mine.tags[c.uid] = new TagState { state = state, position = mine.Member(s.player).position, member = s.player.roleName };
            b.writeUTF(c.uid); b.writeByte_(state);
            SlgSend(s, b, p => p.corps == mine);
            SlgSystem(s, mine, s.player.roleName + " orders the attack on " + c.name + ".");
        }

        // The corps' tags with who set them and when (Guild.SLG_MEMBER_ICON_LIST) -> SLG_REFRESH_ALL_ICONS.
        [Msg((short)NetTag.SLG, Guild.SLG_MEMBER_ICON_LIST)]
        static void TagList(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s);
            if (mine == null) return;
            List<KeyValuePair<string, TagState>> tags = mine.tags.Where(t => s.World.CorpsOf(t.Key) != null).ToList();
            ByteBuffer b = Reply((short)NetTag.SLG_REFRESH_ALL_ICONS);
            b.writeByte_((byte)tags.Count);
            foreach (KeyValuePair<string, TagState> t in tags)
            {
                CorpsState c = s.World.CorpsOf(t.Key);
                b.writeUTF(c.uid); b.writeByte((sbyte)c.icon); b.writeInt(c.color); b.writeUTF(c.name); b.writeByte((sbyte)t.Value.state);
                b.writeShort(t.Value.position); b.writeUTF(t.Value.member); b.writeInt((int)(DateTime.UtcNow - t.Value.at).TotalSeconds);
            }
            s.Send(b);
        }

        // Remove a tag (MessageID.CG_CORPS Corps_TourenmentRemoveTag; leader or deputy) -> SLG_ALL_ICON_REFRESH,
        // and the corps' members get its tags again (1265).
        [Msg(MessageID.CG_CORPS, (int)CorpsType.Corps_TourenmentRemoveTag)]
        static void RemoveTag(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s);
            string uid = Str(d);
            string error = mine == null || !LeadsOrDeputy(s) ? "Only the leader or a deputy gives orders." : !mine.tags.Remove(uid) ? "No such order." : null;
            ByteBuffer b = Reply((short)NetTag.SLG_ALL_ICON_REFRESH);
            b.writeBool(error == null);
            if (error != null) b.writeUTF(error);
            s.Send(b);
            if (error == null) SlgSend(s, TagsReply(mine), p => p.corps == mine);
        }

        // The SLG chat: a line as GET_CHAT_MSG_SC and the list read it (user id, text, corps badge,
        // seconds ago, the sender's name, corps colour, corps name).
        static void WriteSlgLine(ByteBuffer b, SlgLine l)
        {
            b.writeUTF(l.userId); b.writeUTF(l.text); b.writeByte_(l.corps.icon); b.writeInt((int)(DateTime.UtcNow - l.at).TotalSeconds);
            b.writeUTF(l.roleName); b.writeInt(l.corps.color); b.writeUTF(l.corps.name);
        }

        // Who of the map hears a line said to the alliance (NetTag.CHAT 3), the corps (Chat.SEND_MSG_TO_CORPS_CHAT),
        // the whole map (Zone.SEND_MSG_TO_ALL) or the sender's language (Chat.SEND_MSG_TO_LANGUAGE_CHAT).
        static bool Hears(PlayerState p, SlgLine l, int channel)
        {
            return p.corps != null && (channel == 2 || (channel == 1 && p.corps == l.corps) || (channel == 0 && p.corps.master == l.corps.master)
                || (channel == 3 && p.lang == l.lang));
        }

        static void SlgSay(Session s, string text, int channel)
        {
            text = text.Trim();
            CorpsState mine = Mine(s);
            if (mine == null || text == "")
            {
                Warn(s, mine == null ? "You are not in a corps." : "There is nothing to send.");
                return;
            }
            SlgLine l = new SlgLine { userId = s.player.userId, roleName = s.player.roleName, text = text, corps = mine, channel = channel, lang = s.player.lang };
            Keep(s.World.slgChat, l);
            ByteBuffer b = Reply((short)NetTag.GET_CHAT_MSG_SC);
            WriteSlgLine(b, l);
            SlgSend(s, b, p => Hears(p, l, channel));
        }

        [Msg((short)NetTag.CHAT, 3)]
        static void AllianceChat(Session s, ByteBuffer d)
        {
            SlgSay(s, Str(d), 0);
        }

        [Msg((short)NetTag.CHAT, Chat.SEND_MSG_TO_CORPS_CHAT)]
        static void SlgCorpsChat(Session s, ByteBuffer d)
        {
            SlgSay(s, Str(d), 1);
        }

        [Msg((short)NetTag.ZONE, Zone.SEND_MSG_TO_ALL)]
        static void ZoneChat(Session s, ByteBuffer d)
        {
            SlgSay(s, Str(d), 2);
        }

        // The SLG screen opens (3022/11) -> GET_CHAT_MSG_LIST_SC (the lines the player hears), then
        // GET_SYSTEM_MSG_LIST_SC (the corps' log: seconds ago, text).
        [Msg(3022, 11)]
        static void SlgChatList(Session s, ByteBuffer d)
        {
            CorpsState mine = Mine(s);
            if (mine == null) return;
            List<SlgLine> lines = s.World.slgChat.Where(l => Hears(s.player, l, l.channel)).ToList();
            ByteBuffer b = Reply((short)NetTag.GET_CHAT_MSG_LIST_SC);
            b.writeByte((sbyte)lines.Count);
            foreach (SlgLine l in lines) WriteSlgLine(b, l);
            s.Send(b);
            b = Reply((short)NetTag.GET_SYSTEM_MSG_LIST_SC);
            b.writeByte((sbyte)mine.system.Count);
            foreach (SlgLine l in mine.system) { b.writeInt((int)(DateTime.UtcNow - l.at).TotalSeconds); b.writeUTF(l.text); }
            s.Send(b);
        }

        // A battle shared in the chat as [report uid] (MessageID.CG_CORPSV1 Corps_Replay: uid, sharer) ->
        // its replay (1099), when the sharer fought it and it was recorded.
        [Msg(MessageID.CG_CORPSV1, (int)CorpsTypeV1.Corps_Replay)]
        static void SharedReplay(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            string sharer = Str(d);
            BattleLog log;
            if (!s.World.battles.TryGetValue(uid, out log) || (log.attacker != sharer && log.defender != sharer) || log.record == null)
            {
                Refuse(s, 1099, "This battle has no replay.");
                return;
            }
            ByteBuffer b = Reply(1099);
            b.writeBool(true); b.writeInt(log.seed);
            b.writer.Write(log.defenceBytes); b.writer.Write(log.attackBytes); b.writer.Write(log.record);
            s.Send(b);
        }

        // The season's end (push 1211): the alliance holding the most stations wins; each corps
        // member online gets the result and a merit award to claim -> 1211.
        static string PushSeasonEnd(ServerHost server, string[] a)
        {
            World w = server.world;
            int seconds = a.Length > 2 ? int.Parse(a[2]) : 7 * 86400;
            Func<string, int> up = master => w.Corps.Values.Where(c => c.master == master).Sum(c => c.members.Count(m => m.hp > 0));
            CorpsState winner = w.Corps.Values.Where(c => c.master == c.uid).OrderByDescending(c => up(c.uid)).FirstOrDefault();
            int n = 0;
            foreach (Session x in Sessions(server).Where(x => x.player.corps != null))
            {
                CorpsState c = x.player.corps;
                bool win = winner != null && c.master == winner.uid;
                List<MemberState> foes = w.Corps.Values.Where(o => o.master != c.master).SelectMany(o => o.members).ToList();
                x.player.slgAward = win ? 200 : 50;
                ByteBuffer b = Reply(1211);
                b.writeBool(win);
                if (win) { b.writeUTF(winner.name); b.writeShort((short)winner.stars); b.writeByte_(winner.icon); b.writeInt(winner.color); }
                b.writeInt(x.player.slgAward); b.writeInt(c.Member(x.player).contribute); b.writeInt(seconds);
                b.writeFloat(foes.Count == 0 ? 0 : (float)foes.Count(m => m.hp <= 0) / foes.Count);
                b.writeFloat(foes.Count == 0 ? 0 : 1 - (float)foes.Sum(m => m.hp) / foes.Sum(m => m.hpMax));
                x.Send(b);
                n++;
            }
            return "season over" + (winner == null ? "" : ", won by the alliance of " + winner.name) + "; pushed 1211 to " + n + " client(s)";
        }

        // Claim the season's award (3022/8) -> 1212 with the new corps merit.
        [Msg(3022, 8)]
        static void ClaimSeasonAward(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            if (p == null || p.slgAward == 0) return;
            p.corpsMerit += p.slgAward;
            p.slgAward = 0;
            ByteBuffer b = Reply(1212);
            b.writeInt(p.corpsMerit);
            s.Send(b);
        }
    }
}
