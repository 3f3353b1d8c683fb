// Stand-in for the game's servers: the buildings at home (build or upgrade 3002/3 -> 1013,
// timer end 3009/3 -> 1016, finish now 3009/4 -> 1017, cancel 3009/9 -> 1022) and on a colony station
// (3012/10 -> 1084 or 1083, timer end 3009/27 -> 1086, finish now 3009/26 -> 1087, cancel 3009/25 ->
// 1085), the exp a finished level gives (1049) and a new shipyard's pipeline (1032), the builder
// robots (buy 3018/8 -> 1061, busy list 3015/10 -> 1245), resources for coins (3018/14 -> 1193), and
// the pushes of player state typed at the console (push 1049 <exp>, 1230, 1032 <pipeline>, 1047, 1048,
// 1050 <station uid>, 1062, 1088).
using System;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // The level-1 sample of a building type, or null.
        static Building BldFirst(byte type)
        {
            return SampleFactory.buildingSample.Cast<Building>().FirstOrDefault(b => b.type == type && b.lastLevelSid == 0);
        }

        // Why the player may not start the level target (the rules Building.checkBuild shows), or null.
        static string BldRefusal(PlayerState p, Building target, bool busy)
        {
            if (target == null) return "The building is at its top level.";
            if (busy) return "building_in_upgrade";
            BuildingState cc;
            int ccLevel = p.buildings.TryGetValue(Building.BLD_COMMAND_CENTER, out cc) ? PlayerState.BuildingSample(cc.sid).level : 0;
            if (target is CenterBuilding)
            {
                if (cc != null && p.PlayerLevelNow() < ((CenterBuilding)target).needPlayLevel) return "player_level_not_enough_cnt_levelup_building";
            }
            else if (ccLevel == 0) return "no_comandCenter";
            else if (ccLevel < target.needMainLevel) return "Command Center level " + target.needMainLevel + " required.";
            if (p.scvCount >= p.scvMaxCount) return "not_enough_SCV";
            if (p.metal < target.levelUpMetal) return "Not enough metal.";
            if (p.crystal < target.levelUpCrystal) return "Not enough crystal.";
            return null;
        }

        // Pays for the level target and starts its timer.
        static Countdown BldStart(PlayerState p, Building target)
        {
            p.metal -= target.levelUpMetal;
            p.crystal -= target.levelUpCrystal;
            return new Countdown(target.levelUpTime, target.levelUpTime);
        }

        static bool BldTimeUp(Countdown c)
        {
            return c != null && c.end <= DateTime.UtcNow.AddSeconds(1);
        }

        // The level and exp after a level was reached (1049); a new shipyard's pipeline (1032).
        static void BldExp(Session s, Building reached = null)
        {
            ByteBuffer b = Reply(1049);
            b.writeShort(s.player.levelSid);
            b.writeInt(s.player.exp);
            s.Send(b);
            if (!(reached is FactoryBuilding) || s.player.pipelines.Contains(reached.type)) return;
            s.player.pipelines.Add(reached.type);
            b = Reply(1032);
            s.player.WritePipeline(b, reached.type);
            s.Send(b);
        }

        static BuildingState BldHome(Session s, byte type)
        {
            BuildingState st;
            return s.player != null && s.player.buildings.TryGetValue(type, out st) ? st : null;
        }

        // Build a home building on its empty slot, or upgrade it.
        [Msg(3002, 3)]
        static void BuildingUpgrade(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            BuildingState st = BldHome(s, type);
            Building target = st == null ? BldFirst(type) : PlayerState.UpgradeTarget(st.sid, false);
            string why = target != null && target.buildLocation != 1 ? "Build it on a colony station." : BldRefusal(p, target, st != null && st.upgrade != null);
            ByteBuffer b = Reply(1013);
            b.writeBool(why == null);
            if (why == null)
            {
                if (st == null) p.buildings[type] = st = new BuildingState { sid = target.sid, isBorn = true };
                st.upgrade = BldStart(p, target);
                p.scvCount++;
                b.writeInt(p.metal); b.writeInt(p.crystal);
                p.WriteBuilding(b, type);
                ServerHost.Log(p.userId + (st.isBorn ? " builds " : " upgrades ") + target.name + " to level " + target.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // The timer of a home building ran out on the client; early, the buildings as they are.
        [Msg(3009, SubCode.BUILDING_UPGRADTEEND)]
        static void BuildingTimerEnd(Session s, ByteBuffer d)
        {
            BuildingState st = BldHome(s, d.readByte_());
            if (s.player == null) return;
            bool done = st != null && BldTimeUp(st.upgrade);
            ByteBuffer b = Reply(1016);
            b.writeBool(done);
            Building reached = done ? s.player.FinishUpgrade(st) : null;
            if (done) s.player.WriteBuilding(b, reached.type);
            else s.player.WriteBuildings(b);
            s.Send(b);
            if (done) BldExp(s, reached);
        }

        [Msg(3009, 4)]
        static void BuildingFinishNow(Session s, ByteBuffer d)
        {
            BuildingState st = BldHome(s, d.readByte_());
            PlayerState p = s.player;
            if (p == null) return;
            int cost = st == null || st.upgrade == null ? 0 : GameContents.getTimeCost(st.upgrade.Remain);
            string why = st == null || st.upgrade == null ? "Nothing to finish." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1017);
            b.writeBool(why == null);
            Building reached = null;
            if (why == null)
            {
                p.coin -= cost;
                reached = p.FinishUpgrade(st);
                b.writeInt(p.coin);
                p.WriteBuilding(b, reached.type);
            }
            else
            {
                b.writeUTF(why); b.writeInt(p.coin);
                p.WriteBuildings(b);
            }
            s.Send(b);
            if (reached != null) BldExp(s, reached);
        }

        // Cancel: the cost comes back; a building still being built goes (sid 0).
        [Msg(3009, 9)]
        static void BuildingCancel(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            BuildingState st = BldHome(s, type);
            PlayerState p = s.player;
            if (p == null) return;
            ByteBuffer b = Reply(1022);
            b.writeBool(st != null && st.upgrade != null);
            if (st != null && st.upgrade != null)
            {
                Building target = PlayerState.UpgradeTarget(st.sid, st.isBorn);
                p.metal += target.levelUpMetal; p.crystal += target.levelUpCrystal;
                st.upgrade = null;
                if (st.isBorn) p.buildings.Remove(type);
                if (p.scvCount > 0) p.scvCount--;
                b.writeInt(p.metal); b.writeInt(p.crystal); b.writeByte_(type);
                if (st.isBorn) b.writeShort(0);
                else p.WriteBuilding(b, type);
            }
            s.Send(b);
        }

        // A colony station of the player and its refinery of that type (null if it has none).
        static StationState BldStation(Session s, ByteBuffer d, out byte type, out RefineryState r)
        {
            int uid = d.readInt();
            type = d.readByte_();
            byte t = type;
            StationState station = s.player == null ? null : s.player.Station(uid);
            r = station == null ? null : station.refineries.Find(x => PlayerState.BuildingSample(x.sid).type == t);
            return station;
        }

        // Failures of the colony replies close with the station list.
        static void BldStations(Session s, ByteBuffer b)
        {
            s.player.WriteStations(b);
            s.Send(b);
        }

        [Msg(3012, 10)]
        static void ColonyBuildingUpgrade(Session s, ByteBuffer d)
        {
            byte type;
            RefineryState r;
            StationState station = BldStation(s, d, out type, out r);
            PlayerState p = s.player;
            if (p == null) return;
            Building target = r == null ? BldFirst(type) : PlayerState.UpgradeTarget(r.sid, false);
            if (station == null || (target != null && target.buildLocation != 2))
            {
                ByteBuffer e = Reply(1083);
                e.writeUTF(station == null ? "No such colony station." : "Build it at home.");
                BldStations(s, e);
                return;
            }
            string why = BldRefusal(p, target, r != null && r.upgrade != null);
            ByteBuffer b = Reply(1084);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                BldStations(s, b);
                return;
            }
            // A new refinery stays unplaced (position zero) until the defence layout places it.
            if (r == null) station.refineries.Add(r = new RefineryState { sid = target.sid, isBorn = true });
            r.upgrade = BldStart(p, target);
            p.scvCount++;
            b.writeInt(station.uid); b.writeInt(p.metal); b.writeInt(p.crystal);
            PlayerState.WriteRefinery(b, station.uid, r);
            s.Send(b);
            ServerHost.Log(p.userId + " upgrades " + target.name + " of station " + station.uid + " to level " + target.level);
        }

        [Msg(3009, SubCode.BUILDING_REFINE_UPGRADTEEND)]
        static void ColonyBuildingTimerEnd(Session s, ByteBuffer d)
        {
            byte type;
            RefineryState r;
            StationState station = BldStation(s, d, out type, out r);
            if (s.player == null) return;
            bool done = r != null && BldTimeUp(r.upgrade);
            ByteBuffer b = Reply(1086);
            b.writeBool(done);
            if (!done)
            {
                BldStations(s, b);
                return;
            }
            s.player.FinishUpgrade(r);
            b.writeInt(station.uid);
            PlayerState.WriteRefinery(b, station.uid, r);
            s.Send(b);
            BldExp(s);
        }

        [Msg(3009, 26)]
        static void ColonyBuildingFinishNow(Session s, ByteBuffer d)
        {
            byte type;
            RefineryState r;
            StationState station = BldStation(s, d, out type, out r);
            PlayerState p = s.player;
            if (p == null) return;
            int cost = r == null || r.upgrade == null ? 0 : GameContents.getTimeCost(r.upgrade.Remain);
            string why = r == null || r.upgrade == null ? "Nothing to finish." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1087);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why); b.writeInt(p.coin);
                BldStations(s, b);
                return;
            }
            p.coin -= cost;
            p.FinishUpgrade(r);
            b.writeInt(station.uid); b.writeInt(p.coin);
            PlayerState.WriteRefinery(b, station.uid, r);
            s.Send(b);
            BldExp(s);
        }

        [Msg(3009, 25)]
        static void ColonyBuildingCancel(Session s, ByteBuffer d)
        {
            byte type;
            RefineryState r;
            StationState station = BldStation(s, d, out type, out r);
            PlayerState p = s.player;
            if (p == null) return;
            bool ok = r != null && r.upgrade != null;
            if (ok)
            {
                Building target = PlayerState.UpgradeTarget(r.sid, r.isBorn);
                p.metal += target.levelUpMetal; p.crystal += target.levelUpCrystal;
                r.upgrade = null;
                if (r.isBorn) station.refineries.Remove(r);
                if (p.scvCount > 0) p.scvCount--;
            }
            ByteBuffer b = Reply(1085);
            b.writeBool(ok);
            b.writeInt(p.metal); b.writeInt(p.crystal);
            if (!ok)
            {
                BldStations(s, b);
                return;
            }
            b.writeInt(station.uid);
            if (r.isBorn) b.writeShort(0);
            else PlayerState.WriteRefinery(b, station.uid, r);
            s.Send(b);
        }

        // One more builder robot for coins, at the price GameContents.scvCost gives the next one.
        [Msg(3018, 8)]
        static void BuyScv(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            if (p == null) return;
            int index = p.scvMaxCount - (p.isAlreadyBuyScv ? 1 : 0);
            int cost = index < GameContents.scvCost.Length ? GameContents.scvCost[index] : -1;
            string why = p.scvMaxCount >= 5 ? "scv_full" : cost < 0 ? "More builder robots are sold in the store." : p.coin < cost ? "not_enough_ucoin" : null;
            if (why == null)
            {
                p.coin -= cost;
                p.scvMaxCount++;
            }
            ByteBuffer b = Reply(1061);
            b.writeBool(why == null);
            if (why != null) b.writeUTF(why);
            b.writeByte_(p.scvMaxCount); b.writeByte_(p.scvCount); b.writeInt(p.coin);
            s.Send(b);
        }

        // The builder robots at work: what each works on (buildings, refineries, colony ships, collector
        // ships) and the times of that upgrade.
        [Msg(3015, 10)]
        static void ScvList(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            if (p == null) return;
            var busy = p.buildings.Values.Where(x => x.upgrade != null).Select(x => (PlayerState.BuildingSample(x.sid).name, x.upgrade)).ToList();
            foreach (StationState st in p.stations)
            {
                if (st.upgrade != null) busy.Add((SampleFactory.colonizeStation.get(st.sid).name, st.upgrade));
                foreach (RefineryState r in st.refineries)
                {
                    if (r.upgrade != null) busy.Add((PlayerState.BuildingSample(r.sid).name, r.upgrade));
                    foreach (Item ship in r.ships)
                        if (r.shipUps.ContainsKey(ship.uid)) busy.Add((SampleFactory.refineShipSample.get(ship.sid).name, r.shipUps[ship.uid]));
                }
            }
            ByteBuffer b = Reply(1245);
            b.writeByte_((byte)busy.Count);
            foreach (var (name, upgrade) in busy)
            {
                b.writeUTF(name);
                upgrade.Write(b);
            }
            s.Send(b);
        }

        // Crystal and metal for coins (GameContents.getResCost of the sum), within the store caps.
        [Msg(3018, 14)]
        static void CoinForResources(Session s, ByteBuffer d)
        {
            int crystal = d.readInt(), metal = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            int cost = GameContents.getResCost(crystal + metal);
            string why = crystal < 0 || metal < 0 || crystal + metal == 0 ? "Nothing to buy."
                : p.crystal + crystal > p.StoreCap(false) ? "CrystalFull_over"
                : p.metal + metal > p.StoreCap(true) ? "MetalFull_over"
                : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1193);
            b.writeBool(why == null);
            if (why == null)
            {
                p.coin -= cost; p.crystal += crystal; p.metal += metal;
                b.writeInt(p.coin); b.writeInt(p.crystal); b.writeInt(p.metal);
            }
            else
            {
                b.writeUTF(why); b.writeInt(p.coin);
            }
            s.Send(b);
        }

        // push 1049 <exp> grants exp; the others send that part of each player's state as it is.
        static string PushState(ServerHost server, short id, string[] a)
        {
            int arg = 0;
            if ((id == 1049 || id == 1032 || id == 1050) && (a.Length < 3 || !int.TryParse(a[2], out arg)))
                return id == 1049 ? "push 1049 <exp>" : id == 1032 ? "push 1032 <pipeline index>" : "push 1050 <station uid>";
            int sent = 0;
            lock (server.world)
            {
                Session[] list;
                lock (server.sessions) list = server.sessions.Where(x => x.isGame && x.player != null).ToArray();
                foreach (Session s in list)
                {
                    PlayerState p = s.player;
                    ByteBuffer b = Reply(id);
                    switch (id)
                    {
                        case 1049:
                            p.AddExp(arg);
                            b.writeShort(p.levelSid); b.writeInt(p.exp);
                            break;
                        case 1230:
                            p.WriteStations(b); p.WriteSkins(b);
                            break;
                        case 1032:
                            if (arg < 0 || arg >= p.pipelines.Count) continue;
                            p.WritePipeline(b, p.pipelines[arg]);
                            break;
                        case 1047:
                            PlayerState.WriteTechs(b, p.shipTechs); p.WriteShips(b);
                            break;
                        case 1048:
                            p.WriteFleets(b);
                            break;
                        case 1050:
                            StationState st = p.Station(arg);
                            if (st == null) continue;
                            b.writeShort((short)st.defenders.Count);
                            foreach (Defender x in st.defenders)
                            {
                                b.writeInt(x.uid);
                                b.writeFloat(x.position.x); b.writeFloat(x.position.y); b.writeFloat(x.position.z);
                                b.writeByte_(x.type);
                            }
                            break;
                        case 1062:
                            PlayerState.WriteTechs(b, p.ammoTechs);
                            b.writeByte_((byte)p.ammos.Count);
                            foreach (short sid in p.ammos.Values) SampleFactory.ammoSample.get(sid).bytesWrite(b);
                            p.WriteAmmoList(b); p.WriteFlagShips(b);
                            b.writeByte_(p.useFlagShipType);
                            PlayerState.WriteTechs(b, p.flagTechs);
                            break;
                        case 1088:
                            b.writeByte_(p.scvCount); b.writeByte_(p.scvMaxCount);
                            break;
                    }
                    s.Send(b);
                    sent++;
                }
            }
            return "pushed " + id + " to " + sent + " player(s)";
        }
    }
}
