// Stand-in for the game's servers: battles. The corps-war clock of the battle-mode picker (3022/1), the
// battle requests of module 3006 (search a PvP opponent, a PvE star, revenge, the military exercise;
// start; fleets, flagship, ammo and buffs sent in; the losses each side reports; quit), the end of the
// battle (1012 with the report, the new totals, 1096/1150 to the report lists), the replay upload
// (3020/1) and request (3005/2 -> 1099), the tutorial war game's end (3016/3) and the GM tool that saves
// the player's station as a PvE level (3004/2). The fight itself runs in the client; the server keeps
// the count and ends the battle when the station falls, the attacker has nothing left or quits.
using System;
using System.Collections.Generic;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        static readonly Random dice = new Random();

        // 1203: the corps war is not on; it opens at midnight (UTC). Only corps members may enter.
        [Msg(3022, 1)]
        static void CorpsWarTime(Session s, ByteBuffer d)
        {
            ByteBuffer b = Reply(1203);
            b.writeBool(false);
            int toMidnight = (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
            b.writeInt(toMidnight); b.writeInt(86400);
            bool member = s.player != null && s.player.corpsId != "";
            b.writeBool(member);
            if (!member) b.writeUTF("Join a corps to take part in the corps war.");
            s.Send(b);
        }

        static Fight NewFight(PlayerState p, DynGalaxy_View.BattleMode mode, Defence defence, PlayerState defender)
        {
            Fight f = new Fight { mode = mode, seed = dice.Next(1, int.MaxValue), defence = defence, defender = defender, ships = p.FleetShips() };
            ByteBuffer b = new ByteBuffer();
            defence.Write(b);
            f.defenceBytes = b.byteArry;
            p.fight = f;
            return f;
        }

        static void Refuse(Session s, short id, string msg)
        {
            ByteBuffer b = Reply(id);
            b.writeBool(false);
            b.writeUTF(msg);
            s.Send(b);
        }

        // Seed, metal, energy, the defence, then the honour won or lost and the merit (1007; 1147 and
        // 1148 put a success flag first, 1148 has no honour).
        static void SendReady(Session s, short id, Fight f)
        {
            PlayerState p = s.player;
            ByteBuffer b = Reply(id);
            if (id != 1007) b.writeBool(true);
            b.writeInt(f.seed); b.writeInt(p.metal); b.writeInt(p.energy);
            b.writer.Write(f.defenceBytes);
            if (id != 1148) { b.writeShort(f.winHonor); b.writeShort(f.loseHonor); b.writeShort(f.merit); }
            s.Send(b);
            ServerHost.Log(p.userId + " meets " + f.defence.name + " (" + f.mode + ", " + f.defence.guards.Count + " guards)");
        }

        // PvP search: costs the level's search metal and ends the player's protection; the opponent is
        // another commander, picked at random.
        [Msg(3006, 1)]
        static void SearchOpponent(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            if (p == null) return;
            int cost = GameContents.getPlayerLevel(p.levelSid).searchPvPNeedMetal;
            List<PlayerState> others = s.World.players.Values.Where(x => x != p && x.roleName != "" && x.Home() != null).ToList();
            if (p.metal < cost) { Refuse(s, 1147, "Not enough metal to search: " + cost + " needed."); return; }
            if (p.FleetShips() == 0) { Refuse(s, 1147, "no_battle_fleets"); return; }
            if (others.Count == 0) { Refuse(s, 1147, "No opponent found."); return; }
            PlayerState o = others[dice.Next(others.Count)];
            p.metal -= cost;
            p.safeTime = null;
            SendReady(s, 1007, NewFight(p, DynGalaxy_View.BattleMode.pvp, o.Defence(s.World), o));
        }

        // Revenge on the attacker of a report the player lost as defender.
        [Msg(3006, 17)]
        static void Revenge(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            int uid = d.readInt();
            BattleLog log = p == null ? null : p.reports.Find(r => r.uid == uid);
            PlayerState o = log == null ? null : s.World.players.Values.FirstOrDefault(x => x.userId == log.attacker);
            if (log == null || log.defender != p.userId || !log.attackerWon || log.revenged || o == null) { Refuse(s, 1147, "This battle cannot be revenged."); return; }
            if (p.FleetShips() == 0) { Refuse(s, 1147, "no_battle_fleets"); return; }
            p.safeTime = null;
            NewFight(p, DynGalaxy_View.BattleMode.revenge, o.Defence(s.World), o).revengeOf = log.uid;
            SendReady(s, 1147, p.fight);
        }

        // Military exercise against the player's own station: nothing is lost or won.
        [Msg(3006, 18)]
        static void Exercise(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            string target = Str(d);
            if (p == null) return;
            if (target != p.userId) { Refuse(s, 1148, "An exercise is fought against your own station."); return; }
            if (p.FleetShips() == 0) { Refuse(s, 1148, "no_battle_fleets"); return; }
            SendReady(s, 1148, NewFight(p, DynGalaxy_View.BattleMode.exercise, p.Defence(s.World), null));
        }

        // PvE: a star the player may attack (no prerequisite, or one held) -> 1024.
        [Msg(3006, 6)]
        static void SearchStar(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            short sid = d.readShort();
            FieldStar star = SampleFactory.fieldStarSample.get(sid) as FieldStar;
            if (p == null) return;
            ByteBuffer b = Reply(1024);
            string why = star == null ? "No such star." : p.FleetShips() == 0 ? "BattleMode_noFleet"
                : star.preFieldStars != "" && !star.preFieldStars.Split(',').Any(x => p.fieldStars.Contains(short.Parse(x))) ? "no_attack_field_star" : null;
            b.writeBool(why == null);
            if (why != null) { b.writeUTF(why); s.Send(b); return; }
            Fight f = NewFight(p, DynGalaxy_View.BattleMode.pve, s.World.Level(sid), null);
            f.star = sid;
            f.winHonor = f.loseHonor = 0;
            b.writeInt(f.seed); b.writeInt(p.energy); b.writeByte_(p.StarScore(sid));
            b.writer.Write(f.defenceBytes);
            s.Send(b);
            ServerHost.Log(p.userId + " meets the outpost of star " + sid);
        }

        // Start (3006/2 for pvp, revenge, exercise, corps fight and slg, which adds the target's name;
        // 3006/7 with the star for pve): spends the energy, 10 a formation (none for the exercise, the
        // corps fight and slg, whose request paid) -> 1008 with the player's fleet.
        [Msg(3006, 2)]
        static void StartBattle(Session s, ByteBuffer d)
        {
            Start(s, null);
        }

        [Msg(3006, 7)]
        static void StartStarBattle(Session s, ByteBuffer d)
        {
            Start(s, d.readShort());
        }

        static void Start(Session s, short? star)
        {
            PlayerState p = s.player;
            if (p == null) return;
            Fight f = p.fight;
            bool free = f == null || f.mode == DynGalaxy_View.BattleMode.exercise || f.mode == DynGalaxy_View.BattleMode.corpsFight || f.mode == DynGalaxy_View.BattleMode.slg;
            int need = free ? 0 : 10 * p.fleets.Count;
            string why = f == null || f.started || (star.HasValue != (f.mode == DynGalaxy_View.BattleMode.pve)) || (star.HasValue && star.Value != f.star) ? "battle_erro"
                : p.FleetShips() == 0 ? "no_battle_fleets" : p.energy < need ? "not_enough_battleEnergy" : null;
            if (why != null) { Refuse(s, 1008, why); return; }
            p.energy -= need;
            f.started = true;
            ByteBuffer fleet = new ByteBuffer();
            p.WriteAttack(fleet);
            f.attackBytes = fleet.byteArry;
            ByteBuffer b = Reply(1008);
            b.writeBool(true); b.writeInt(p.energy);
            b.writer.Write(f.attackBytes);
            s.Send(b);
            ServerHost.Log(p.userId + " starts the battle against " + f.defence.name);
        }

        static Fight Running(Session s)
        {
            return s.player != null && s.player.fight != null && s.player.fight.started ? s.player.fight : null;
        }

        [Msg(3006, 14)]
        static void SendFleet(Session s, ByteBuffer d)
        {
            byte index = d.readByte_(), count = d.readByte_();
            if (Running(s) != null) ServerHost.Log(s.player.userId + " sends " + count + " ship(s) of fleet " + index);
        }

        [Msg(3006, 11)]
        static void FlagshipJump(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            if (f == null || !s.player.flagShips.ContainsKey(s.player.useFlagShipType)) return;
            f.flagshipIn = true;
            ServerHost.Log(s.player.userId + "'s flagship jumps in");
        }

        // Special ammo fired: it is used up.
        [Msg(3006, 10)]
        static void UseAmmo(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            if (Running(s) != null && s.player.ammoList.RemoveAll(a => a.uid == uid) > 0) ServerHost.Log(s.player.userId + " fires special ammo " + uid);
        }

        // A battle buff bought with corps merit -> 1128.
        [Msg(3006, 16)]
        static void BuyBuff(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            byte slot = d.readByte_();
            short sid = d.readShort();
            Buff buff = SampleFactory.buffSample.get(sid) as Buff;
            if (p == null) return;
            ByteBuffer b = Reply(1128);
            string why = Running(s) == null ? "battle_erro" : buff == null || slot < 1 || slot > 2 ? "No such buff." : p.corpsMerit < buff.cost ? "not_enough_merit" : null;
            b.writeBool(why == null);
            if (why == null) { p.corpsMerit -= buff.cost; b.writeShort(sid); }
            else b.writeUTF(why);
            b.writeInt(p.corpsMerit);
            s.Send(b);
        }

        // An attacking ship destroyed: building type, cell H, L, W, ship type, position. Outside the
        // exercise it is lost: from the hangar while any are left, else from its formation.
        [Msg(3006, 3)]
        static void AttackerLost(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            byte bld = d.readByte_(), h = d.readByte_(), l = d.readByte_(), w = d.readByte_();
            byte type = (byte)d.readShort();
            // Reinforcements (a formation bound to none of the player's buildings) are not its own.
            if (f == null || !s.player.fleets.Exists(x => x.bindBldType == bld)) return;
            f.lost++;
            ServerHost.Log(s.player.userId + " loses a ship (" + f.lost + "/" + f.ships + ")");
            f.shipsLost[type] = f.shipsLost.TryGetValue(type, out int n) ? n + 1 : 1;
            PlayerState p = s.player;
            if (f.mode != DynGalaxy_View.BattleMode.exercise && f.mode != DynGalaxy_View.BattleMode.corpsFight && p.ships.ContainsKey(type))
            {
                if (p.ships[type].count > 0) p.ships[type].count--;
                else
                {
                    Formation fm = p.fleets.Find(x => x.bindBldType == bld);
                    if (fm != null && h < fm.H && l < fm.L && w < fm.W) fm.units[h, l, w].ShipSid = 0;
                }
            }
            CheckOver(s);
        }

        [Msg(3006, 4)]
        static void GuardLost(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            int uid = d.readInt();
            if (f == null || !f.defence.guards.Any(g => g.uid == uid) || f.guardsLost.Contains(uid)) return;
            f.guardsLost.Add(uid);
            ServerHost.Log(s.player.userId + " destroys guard " + uid + " (" + f.guardsLost.Count + "/" + f.defence.guards.Count + ")");
        }

        [Msg(3006, 8)]
        static void RefineryLost(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            byte type = d.readByte_();
            if (f == null || f.refineriesLost.Contains(type)) return;
            f.refineriesLost.Add(type);
            ServerHost.Log(s.player.userId + " destroys refinery " + type);
        }

        [Msg(3006, 9)]
        static void TurretLost(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            byte index = d.readByte_();
            if (f == null || !f.defence.turrets.ContainsKey(index) || f.turretsLost.Contains(index)) return;
            f.turretsLost.Add(index);
            ServerHost.Log(s.player.userId + " destroys turret " + index);
        }

        [Msg(3006, 12)]
        static void FlagshipLost(Session s, ByteBuffer d)
        {
            Fight f = Running(s);
            if (f == null) return;
            f.flagshipLost = true;
            CheckOver(s);
        }

        [Msg(3006, 13)]
        static void StationLost(Session s, ByteBuffer d)
        {
            d.readByte_();
            Fight f = Running(s);
            if (f == null) return;
            f.stationLost = true;
            Finish(s, true);
        }

        // Giving up loses the battle; with no battle under way the client is told so and gets its
        // record again (1009).
        [Msg(3006, 5)]
        static void QuitBattle(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            if (p == null) return;
            if (p.fight != null && p.fight.started) { Finish(s, false); return; }
            p.fight = null;
            ByteBuffer b = Reply(1009);
            p.Write(b);
            s.Send(b);
        }

        // Every ship sent is gone and none is left to send, and no flagship fights on: lost.
        static void CheckOver(Session s)
        {
            Fight f = s.player.fight;
            if (f.lost >= f.ships && (!f.flagshipIn || f.flagshipLost)) Finish(s, false);
        }

        static void Finish(Session s, bool won)
        {
            PlayerState p = s.player;
            Fight f = p.fight;
            p.fight = null;
            bool pvp = f.mode == DynGalaxy_View.BattleMode.pvp || f.mode == DynGalaxy_View.BattleMode.revenge;
            bool gains = pvp || f.mode == DynGalaxy_View.BattleMode.pve;
            BattleLog log = new BattleLog { uid = s.World.NextUid(), seed = f.seed, attacker = p.userId, defender = f.defender == null ? "" : f.defender.userId,
                attackerName = p.roleName, defenderName = f.defence.name, attackerWon = won, defenceBytes = f.defenceBytes, attackBytes = f.attackBytes };
            int refineries = f.defence.refineries.Count;
            log.stars = (byte)(won ? 1 + (f.refineriesLost.Count >= refineries ? 1 : 0) + (f.guardsLost.Count >= f.defence.guards.Count ? 1 : 0) : 0);
            int metalKill = f.refineriesLost.Count(t => t < 24), crystalKill = f.refineriesLost.Count - metalKill;
            int metalAdd = won && gains ? f.defence.metal * metalKill / 10 : 0, crystalAdd = won && gains ? f.defence.crystal * crystalKill / 10 : 0;
            int metalWon = won && gains ? f.defence.metal : 0, crystalWon = won && gains ? f.defence.crystal : 0;
            log.metal = metalAdd + metalWon;
            log.crystal = crystalAdd + crystalWon;
            log.score = pvp ? (won ? f.winHonor : f.loseHonor) : (short)0;
            int merit = won && pvp ? f.merit : 0;
            foreach (KeyValuePair<byte, int> l in f.shipsLost)
                if (p.ships.ContainsKey(l.Key)) log.shipsLost[p.ships[l.Key].sid] = l.Value;

            p.metal += log.metal; p.crystal += log.crystal; p.corpsMerit += merit;
            p.score = Math.Max(0, p.score + log.score);
            p.honorSid = PlayerState.HonorOf(p.score);
            if (f.defender != null && gains)
            {
                f.defender.metal = Math.Max(0, f.defender.metal - log.metal);
                f.defender.crystal = Math.Max(0, f.defender.crystal - log.crystal);
                StationState home = f.defender.Home();
                if (home != null) home.defenders.RemoveAll(g => f.guardsLost.Contains(g.uid));
            }
            if (won && f.mode == DynGalaxy_View.BattleMode.pve)
            {
                p.starScores[f.star] = Math.Max(p.StarScore(f.star), log.stars);
                if (!p.fieldStars.Contains(f.star)) p.fieldStars.Add(f.star);
                FieldStar star = (FieldStar)SampleFactory.fieldStarSample.get(f.star);
                ByteBuffer r = Reply(MessageID.GC_FIELD_STAR_REFRESH);
                r.writeShort(f.star); r.writeBool(false); r.writeByte_(p.StarScore(f.star)); r.writeInt(star.metalReward); r.writeInt(star.crystalReward); r.writeBool(false);
                s.Send(r);
            }

            // BattleReport.bytesRead (slg: slgBytesRead).
            ByteBuffer b = Reply(1012);
            b.writeInt(log.uid); b.writeBool(true); b.writeBool(false); b.writeInt(0);
            b.writeUTF(log.attackerName); b.writeUTF(log.defenderName); b.writeBool(won); b.writeByte_(log.stars);
            if (f.mode == DynGalaxy_View.BattleMode.slg) { b.writeFloat(log.stars); b.writeInt(merit); b.writeInt(0); }
            else
            {
                BattleLog.WriteAward(b, log.metal, log.crystal);
                b.writeByte_((byte)crystalKill); b.writeInt(crystalAdd); b.writeByte_((byte)metalKill); b.writeInt(metalAdd);
                b.writeInt(crystalWon); b.writeInt(metalWon); b.writeShort(log.score); b.writeInt(merit); b.writeInt(0);
            }
            log.WriteShips(b);
            s.Send(b);
            SendTotals(s, p);
            ServerHost.Log(p.userId + (won ? " wins" : " loses") + " against " + log.defenderName + ": " + log.stars + " star(s), metal " + log.metal + ", crystal " + log.crystal);

            if (!pvp) return;
            s.World.battles[log.uid] = log;
            AddReport(s, p, log);
            if (f.revengeOf != 0)
            {
                BattleLog old = p.reports.Find(r => r.uid == f.revengeOf);
                if (old != null) old.revenged = true;
                ByteBuffer r = Reply(1150);
                r.writeInt(f.revengeOf); r.writeBool(false);
                s.Send(r);
            }
            if (f.defender != null)
            {
                Session other = SessionOf(s.Server, f.defender);
                AddReport(other, f.defender, log);
                if (other != null) SendTotals(other, f.defender);
            }
        }

        static Session SessionOf(ServerHost server, PlayerState p)
        {
            lock (server.sessions) return server.sessions.FirstOrDefault(x => x.isGame && x.player == p);
        }

        // The report goes to the front of the player's list and, when it is online, to its client (1096).
        static void AddReport(Session s, PlayerState p, BattleLog log)
        {
            p.reports.Insert(0, log);
            p.newReport = true;
            if (s == null) return;
            ByteBuffer b = Reply(1096);
            log.WriteShow(b, p.userId);
            s.Send(b);
        }

        // 1233: the player's new totals of metal, crystal, score and merit.
        static void SendTotals(Session s, PlayerState p)
        {
            ByteBuffer b = Reply(1233);
            b.writeInt(Award.A_METAL | Award.A_CRYSTAL | Award.A_SCORE | Award.A_MERIT);
            b.writeInt(p.metal); b.writeInt(p.crystal); b.writeShort((short)p.score); b.writeShort(p.honorSid); b.writeInt(p.corpsMerit);
            s.Send(b);
        }

        // push 1130 [count]: reinforcements, count assault ships (5 if not given) in one formation bound
        // to no building, jump in beside every battle under way.
        public static string PushSupport(ServerHost server, string[] a)
        {
            int count = 5;
            if (a.Length > 2 && (!int.TryParse(a[2], out count) || count < 1 || count > 27)) return "push 1130 [count 1-27]";
            Formation f = new Formation { useShipType = 3 };
            for (int i = 0; i < 27; i++) f.units[i / 9, i / 3 % 3, i % 3] = new CombatUnit(0, i < count ? f.useShipType : (byte)0, UnityEngine.Vector3.zero);
            ByteBuffer b = Reply(1130);
            b.writeByte_(1);
            Fight.WriteShip(b, 301, 0, (short)count);
            b.writeByte_(1);
            f.bytesWrite(b);
            b.writeFloat(30); b.writeFloat(0); b.writeFloat(-30);
            int sent = 0;
            lock (server.sessions)
                foreach (Session s in server.sessions.Where(x => x.isGame && x.player != null && x.player.fight != null && x.player.fight.started)) { s.Send(b); sent++; }
            return "pushed 1130 (" + count + " ships) to " + sent + " battle(s)";
        }

        // The attacker uploads the record of its battle: report uid, then the actions.
        [Msg(3020, 1)]
        static void UploadReplay(Session s, ByteBuffer d)
        {
            BattleLog log;
            if (s.World.battles.TryGetValue(d.readInt(), out log) && s.player != null && log.attacker == s.player.userId && log.record == null)
            {
                log.record = d.reader.ReadBytes(d.length - d.position);
                ServerHost.Log(s.player.userId + " uploads the replay of battle " + log.uid + " (" + log.record.Length + " bytes)");
            }
        }

        // A report's replay: seed, the defence, the attacker's fleet, the record -> 1099.
        [Msg(3005, 2)]
        static void Replay(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            BattleLog log = s.player == null ? null : s.player.reports.Find(r => r.uid == uid);
            if (log == null || log.record == null) { Refuse(s, 1099, log == null ? "No such report." : "This battle has no replay."); return; }
            ByteBuffer b = Reply(1099);
            b.writeBool(true); b.writeInt(log.seed);
            b.writer.Write(log.defenceBytes); b.writer.Write(log.attackBytes); b.writer.Write(log.record);
            s.Send(b);
            s.player.newReport = false;
        }

        // The tutorial war game is over (all its attackers down).
        [Msg(3016, 3)]
        static void WarGameOver(Session s, ByteBuffer d)
        {
            if (s.player == null) return;
            s.player.warGameDone = true;
            MissionProgress(s, 101, 1);
            ServerHost.Log(s.player.userId + " has won the war game");
        }

        // GM tool: the player's home station, its turrets and defence layout become the PvE level of that star;
        // answered with a message (3004).
        [Msg(3004, 2)]
        static void SaveLevel(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            PlayerState p = s.player;
            FieldStar star = SampleFactory.fieldStarSample.get(sid) as FieldStar;
            ByteBuffer b = Reply(3004);
            if (p == null || star == null) b.writeUTF("No field star " + sid + ".");
            else
            {
                Defence level = p.Defence(s.World);
                level.userId = ""; level.name = star.name; level.metal = star.metalReward; level.crystal = star.crystalReward;
                level.ships = p.ships.ToDictionary(x => x.Key, x => new ShipState { sid = x.Value.sid, count = x.Value.count, advanceLevel = x.Value.advanceLevel });
                level.refineries = new List<RefineryState>(level.refineries);
                level.turrets = level.turrets.ToDictionary(x => x.Key, x => new Item { sid = x.Value.sid, uid = s.World.NextUid() });
                level.guards = level.guards.Select(g => new Defender { uid = s.World.NextUid(), type = g.type, position = g.position }).ToList();
                s.World.levels[sid] = level;
                b.writeUTF("PvE level " + sid + " saved: " + level.guards.Count + " guard(s).");
            }
            s.Send(b);
        }
    }
}
