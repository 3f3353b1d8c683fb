// Stand-in for the game's servers: the ships. The shipyard: queue a build 3003/1 -> 1004,
// a ship done 3009/1 -> 1014, finish the queue now 3009/2 -> 1015, cancel 3009/8 -> 1021. Ship tech:
// research 3008/1 -> 1066, its timer end 3009/10 -> 1018, finish now 3009/11 -> 1019. Evolve (an
// ability raised for merit): a ship type 3003/10 -> 1200, a turret type 3011/5 -> 1201, a colony
// station 3012/20 -> 1202 (each failure as its reader reads it: 1200 puts the merit before the text).
// The flagship factory: choose the flagship 3013/3 -> 1064, load a round of ammo 3013/1 -> 1056 (its
// production timer with it), unload it 3013/2 -> 1057, the round's timer end 3009/34 -> 1058; ammo tech
// 3008/2 -> 1222, flagship tech 3008/3 -> 1223; finish a flagship repair now 3009/23 -> 1065, the
// repair's timer end 3009/24 -> 1079; push 1080 <seconds> damages the flagships in use. The formations:
// save an edited layout and name 3003/2 -> 1006, choose a fleet's ship type and fill it from the hangar
// 3003/6 -> 1143, buy the missing ships 3003/7 -> 1144.
using System;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // A timer the client ends this early still counts (the clocks differ by the network).
        const int ShipSlack = 2;

        // The factory type of a pipeline index, or 0.
        static byte ShipLine(PlayerState p, byte index)
        {
            return index < p.pipelines.Count ? p.pipelines[index] : (byte)0;
        }

        static string ShipBuildRefusal(PlayerState p, byte factory, Ship ship, int count)
        {
            if (factory == 0) return "SideBar_no_bld";
            if (ship == null || ship.kind != Ship.KIND_NORMAL || count <= 0) return "No such ship.";
            if (p.BuildingLevel(factory) < ship.needLevel) return "Shipyard level " + ship.needLevel + " required.";
            BuildQueue q = p.Queue(factory);
            if (!q.entries.Exists(e => e.type == ship.type) && q.entries.Count >= ShipFactory_Model.MAX_BUILD_QUEUE) return "Shipyard_all_pipeline_full";
            if (p.HangarUsed() + ship.needPop * count > p.HangarRoom()) return "not_enough_cap";
            if (p.metal < ship.needMetal * count) return "Not enough metal.";
            return null;
        }

        // Queues count ships of a type on a factory's line -> 1004: metal, room taken, the batch of
        // that type, the factory type (the reply names the line by its building type).
        [Msg(3003, 1)]
        static void BuildShips(Session s, ByteBuffer d)
        {
            byte index = d.readByte_(), type = d.readByte_(), count = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            byte factory = ShipLine(p, index);
            Ship ship = p.ShipOf(type);
            string why = ShipBuildRefusal(p, factory, ship, count);
            ByteBuffer b = Reply(1004);
            b.writeBool(why == null);
            if (why == null)
            {
                BuildQueue q = p.Queue(factory);
                BuildEntry e = q.entries.Find(x => x.type == type);
                if (e == null)
                {
                    if (q.entries.Count == 0) q.headStart = DateTime.UtcNow;
                    q.entries.Add(e = new BuildEntry { type = type, order = ++p.buildOrder, buildTime = ship.buildTime });
                }
                e.count += count;
                p.metal -= ship.needMetal * count;
                b.writeInt(p.metal); b.writeInt(p.HangarUsed());
                p.WriteEntry(b, q, e);
                b.writeByte_(factory);
                ServerHost.Log(p.userId + " queues " + count + " " + ship.name + " on line " + index);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // The client's timer says the head ship of a line is done -> 1014 with the new count; a ship
        // not due (or not queued) gets the whole player record back.
        [Msg(3009, 1)]
        static void ShipBuilt(Session s, ByteBuffer d)
        {
            byte index = d.readByte_(), type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            byte factory = ShipLine(p, index);
            BuildQueue q = factory == 0 ? null : p.Queue(factory);
            bool due = q != null && q.entries.Count > 0 && q.entries[0].type == type && q.Elapsed + ShipSlack >= q.entries[0].buildTime;
            ByteBuffer b = Reply(1014);
            b.writeBool(due);
            if (due)
            {
                p.PopHead(q);
                p.ships[type].count++;
                b.writeByte_(type); b.writeShort(p.ships[type].count);
                ServerHost.Log(p.userId + " has a new ship of type " + type + " from line " + index);
            }
            else
            {
                p.Write(b);
                ServerHost.Log(p.userId + ": no ship of type " + type + " due on line " + index + ", the record goes back");
            }
            s.Send(b);
        }

        // Finishes a whole line for coins -> 1015: coin and the ships; short of coins: why, coin, the lines.
        [Msg(3009, 2)]
        static void FinishQueue(Session s, ByteBuffer d)
        {
            byte index = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            byte factory = ShipLine(p, index);
            BuildQueue q = factory == 0 ? null : p.Queue(factory);
            int cost = q == null ? 0 : GameContents.getTimeCost(q.Remain);
            string why = q == null || q.entries.Count == 0 ? "Nothing to finish." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1015);
            b.writeBool(why == null);
            if (why == null)
            {
                p.coin -= cost;
                foreach (BuildEntry e in q.entries) p.ships[e.type].count += e.count;
                q.entries.Clear();
                b.writeInt(p.coin);
                p.WriteShips(b);
                ServerHost.Log(p.userId + " finishes line " + index + " for " + cost + " coins");
            }
            else
            {
                b.writeUTF(why); b.writeInt(p.coin);
                p.WritePipelines(b);
            }
            s.Send(b);
        }

        // Cancels ships of a type on a line -> 1021 with the metal refunded; nothing to cancel: false.
        [Msg(3009, 8)]
        static void CancelShips(Session s, ByteBuffer d)
        {
            byte index = d.readByte_(), type = d.readByte_(), count = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            byte factory = ShipLine(p, index);
            BuildQueue q = factory == 0 ? null : p.Queue(factory);
            BuildEntry e = q == null ? null : q.entries.Find(x => x.type == type);
            ByteBuffer b = Reply(1021);
            b.writeBool(e != null);
            if (e != null)
            {
                int n = Math.Min(count, (int)e.count);
                e.count -= (short)n;
                p.metal += n * p.ShipOf(type).needMetal;
                if (e.count <= 0)
                {
                    if (q.entries.IndexOf(e) == 0) q.headStart = DateTime.UtcNow;
                    q.entries.Remove(e);
                }
                b.writeInt(p.metal);
                ServerHost.Log(p.userId + " cancels " + n + " ship(s) of type " + type + " on line " + index);
            }
            s.Send(b);
        }

        // Factory level a ship tech asks for: the highest shipyard's.
        static int ShipyardTop(PlayerState p)
        {
            int level = 0;
            foreach (byte type in p.pipelines) level = Math.Max(level, p.BuildingLevel(type));
            return level;
        }

        // Researches the next level of a ship type's tech -> 1066: type, the sid reached, its timer, metal.
        [Msg(3008, 1)]
        static void ResearchShipTech(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            short sid;
            Tech tech = p.shipTechs.TryGetValue(type, out sid) ? SampleFactory.techSample.get(sid) as Tech : null;
            Tech next = tech == null || tech.nextLevelSid == 0 ? null : SampleFactory.techSample.get(tech.nextLevelSid) as Tech;
            string why = next == null ? "The tech is at its top level."
                : p.research.ContainsKey(tech.type) ? "The research is under way."
                : ShipyardTop(p) < next.needBuildingLevel ? "Shipyard level " + next.needBuildingLevel + " required."
                : p.scvCount >= p.scvMaxCount ? "not_enough_SCV"
                : p.metal < next.levelUpMetal ? "Not enough metal." : null;
            ByteBuffer b = Reply(1066);
            b.writeBool(why == null);
            if (why == null)
            {
                TechResearch r = new TechResearch { sid = next.sid, time = new Countdown((int)next.levelUpTime, (int)next.levelUpTime) };
                p.research[tech.type] = r;
                p.metal -= next.levelUpMetal;
                p.scvCount++;
                b.writeByte_(type); b.writeShort(next.sid);
                PlayerState.WriteResearch(b, tech.type, r);
                b.writeInt(p.metal);
                ServerHost.Log(p.userId + " researches " + next.name + " level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // The tech reached: the player's tech and ship of that type move to its level.
        static void ApplyShipTech(PlayerState p, byte techType)
        {
            TechResearch r = p.research[techType];
            p.research.Remove(techType);
            if (p.scvCount > 0) p.scvCount--;
            ShipTech tech = (ShipTech)SampleFactory.techSample.get(r.sid);
            p.shipTechs[tech.type] = tech.sid;
            Ship ship = (Ship)SampleFactory.shipSample.get(tech.shipSid);
            p.ships[ship.type].sid = ship.sid;
            ServerHost.Log(p.userId + " has " + tech.name + " level " + tech.level);
        }

        // The research timer ran out on the client -> 1018 with the sid reached; early: why, then the
        // research as it stands.
        [Msg(3009, SubCode.TECH_UPGRADE_END)]
        static void ResearchEnd(Session s, ByteBuffer d)
        {
            byte techType = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            TechResearch r;
            p.research.TryGetValue(techType, out r);
            bool done = r != null && r.time.Remain <= ShipSlack;
            ByteBuffer b = Reply(1018);
            b.writeBool(done);
            if (done)
            {
                ApplyShipTech(p, techType);
                b.writeShort(r.sid);
            }
            else WriteShipResearch(b, r == null ? "No research under way." : "The research is not done yet.", techType, r);
            s.Send(b);
        }

        static void WriteShipResearch(ByteBuffer b, string why, byte techType, TechResearch r)
        {
            b.writeUTF(why);
            b.writeShort(r == null ? (short)0 : r.sid);
            if (r != null) PlayerState.WriteResearch(b, techType, r);
        }

        // Finishes a research now for coins -> 1019: the sid reached, coin; short of coins: why, coin,
        // then the research as it stands.
        [Msg(3009, 11)]
        static void FinishResearch(Session s, ByteBuffer d)
        {
            byte techType = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            TechResearch r;
            p.research.TryGetValue(techType, out r);
            int cost = r == null ? 0 : GameContents.getTimeCost(r.time.Remain);
            bool ok = r != null && p.coin >= cost;
            ByteBuffer b = Reply(1019);
            b.writeBool(ok);
            if (ok)
            {
                p.coin -= cost;
                ApplyShipTech(p, techType);
                b.writeShort(r.sid); b.writeInt(p.coin);
            }
            else
            {
                b.writeUTF(r == null ? "No research under way." : "not_enough_ucoin"); b.writeInt(p.coin);
                b.writeShort(r == null ? (short)0 : r.sid);
                if (r != null) PlayerState.WriteResearch(b, techType, r);
            }
            s.Send(b);
        }

        static Ability AbilitySample(short sid)
        {
            return SampleFactory.abilitySample.get(sid) as Ability;
        }

        // The ability of a type a unit has now: the one raised, else the sample's own ("11:14").
        static Ability EvolveAbility(string defaults, List<short> raised, int type)
        {
            foreach (short sid in raised) if (AbilitySample(sid).type == type) return AbilitySample(sid);
            if (!string.IsNullOrEmpty(defaults))
                foreach (string sid in defaults.Split(':'))
                    if (AbilitySample(short.Parse(sid)).type == type) return AbilitySample(short.Parse(sid));
            return null;
        }

        // Why ability a of a unit at that advance may not be raised, or null (next: its next level).
        static string EvolveRefusal(PlayerState p, Ability a, byte advance, out Ability next)
        {
            next = a == null || a.nextSid == 0 ? null : AbilitySample(a.nextSid);
            if (a == null) return "No such ability.";
            if (next == null) return "The ability is at its top level.";
            if (a.needAdvanceLevel > advance) return "The ability is locked.";
            if (p.corpsMerit < next.levelUpNeedMerit) return "not_enough_merit";
            return null;
        }

        // Pays the merit and puts the next level among the abilities raised; the unit advances once its
        // ability levels add up to GameContents.evolveLevel of its advance.
        static byte Evolve(PlayerState p, string defaults, List<short> raised, Ability a, Ability next, byte advance)
        {
            p.corpsMerit -= next.levelUpNeedMerit;
            raised.RemoveAll(sid => AbilitySample(sid).type == a.type);
            raised.Add(next.sid);
            Dictionary<int, int> levels = new Dictionary<int, int>();
            if (!string.IsNullOrEmpty(defaults)) foreach (string sid in defaults.Split(':')) { Ability d = AbilitySample(short.Parse(sid)); levels[d.type] = d.level; }
            foreach (short sid in raised) levels[AbilitySample(sid).type] = AbilitySample(sid).level;
            int total = 0;
            foreach (int level in levels.Values) total += level;
            return total >= GameContents.evolveLevel[Mathf.Clamp(advance, 0, 4)] && advance < 5 ? (byte)(advance + 1) : advance;
        }

        // A ship type's ability -> 1200: merit, type, ability, the ship's sid and Ship.bytesRead; failure:
        // merit, then why.
        [Msg(3003, 10)]
        static void EvolveShip(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            int abilityType = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            ShipState st;
            p.ships.TryGetValue(type, out st);
            Ship ship = p.ShipOf(type);
            Ability a = ship == null ? null : EvolveAbility(ship.abilities, st.abilities, abilityType), next = null;
            string why = ship == null ? "No such ship."
                : p.BuildingLevel(Building.BLD_TECH) < ship.needTechBuildingLevel ? "Tech Lab level " + ship.needTechBuildingLevel + " required."
                : EvolveRefusal(p, a, st.advanceLevel, out next);
            ByteBuffer b = Reply(1200);
            b.writeBool(why == null);
            if (why == null) st.advanceLevel = Evolve(p, ship.abilities, st.abilities, a, next, st.advanceLevel);
            b.writeInt(p.corpsMerit);
            if (why == null)
            {
                b.writeByte_(type); b.writeInt(abilityType); b.writeShort(st.sid);
                PlayerState.WriteEvolve(b, st, true);
                ServerHost.Log(p.userId + " raises " + next.name + " of " + ship.name + " to level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // A turret type's ability -> 1201: merit, type, ability, the turret's sid and Fort.bytesRead; failure: why.
        [Msg(3011, 5)]
        static void EvolveTurret(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            int abilityType = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            Item f;
            Fort fort = p.forts.TryGetValue(type, out f) ? SampleFactory.fortSample.get(f.sid) as Fort : null;
            ShipState st = p.TurretEvolve(type);
            Ability a = fort == null ? null : EvolveAbility(fort.abilities, st.abilities, abilityType), next = null;
            string why = fort == null ? "No such turret."
                : p.BuildingLevel(Building.BLD_TECH) < fort.needTechBuildingLevel ? "Tech Lab level " + fort.needTechBuildingLevel + " required."
                : EvolveRefusal(p, a, st.advanceLevel, out next);
            ByteBuffer b = Reply(1201);
            b.writeBool(why == null);
            if (why == null)
            {
                st.advanceLevel = Evolve(p, fort.abilities, st.abilities, a, next, st.advanceLevel);
                b.writeInt(p.corpsMerit); b.writeByte_(type); b.writeInt(abilityType); b.writeShort(f.sid);
                b.writeInt(f.uid); b.writeByte_(0);
                PlayerState.WriteEvolve(b, st, false);
                ServerHost.Log(p.userId + " raises " + next.name + " of " + fort.name + " to level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // A colony station's ability -> 1202: merit, uid, ability, its sid and ColonizeStation.bytesRead;
        // failure: why.
        [Msg(3012, 20)]
        static void EvolveStation(Session s, ByteBuffer d)
        {
            int uid = d.readInt(), abilityType = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            StationState st = p.Station(uid);
            Ability a = st == null ? null : EvolveAbility(null, st.abilities, abilityType), next = null;
            string why = st == null ? "No such station." : EvolveRefusal(p, a, st.advanceLevel, out next);
            ByteBuffer b = Reply(1202);
            b.writeBool(why == null);
            if (why == null)
            {
                st.advanceLevel = Evolve(p, null, st.abilities, a, next, st.advanceLevel);
                b.writeInt(p.corpsMerit); b.writeInt(uid); b.writeInt(abilityType); b.writeShort(st.sid);
                p.WriteStation(b, st);
                ServerHost.Log(p.userId + " raises " + next.name + " of station " + uid + " to level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // Chooses the flagship the player flies -> 1064; refused: why and the flagships.
        [Msg(3013, 3)]
        static void ChooseFlagship(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            short sid;
            Ship ship = p.flagShips.TryGetValue(type, out sid) ? SampleFactory.shipSample.get(sid) as Ship : null;
            string why = ship == null ? "no_flagship_yet" : p.BuildingLevel(Building.BLD_FLAGSHIP) < ship.needLevel ? "Flagship Factory level " + ship.needLevel + " required." : null;
            ByteBuffer b = Reply(1064);
            b.writeBool(why == null);
            if (why == null)
            {
                p.useFlagShipType = type;
                ServerHost.Log(p.userId + " flies the " + ship.name);
            }
            else
            {
                b.writeUTF(why);
                p.WriteFlagShips(b);
            }
            s.Send(b);
        }

        // Loads a round of the player's ammo of a type -> 1056: type, the round's uid, metal, then its
        // production timer (AmmoProduceEvent: uid, remaining, all).
        [Msg(3013, 1)]
        static void LoadAmmo(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            short sid;
            Ammo ammo = p.ammos.TryGetValue(type, out sid) ? SampleFactory.ammoSample.get(sid) as Ammo : null;
            FlagshipBuilding factory = p.buildings.ContainsKey(Building.BLD_FLAGSHIP) ? SampleFactory.buildingSample.get(p.buildings[Building.BLD_FLAGSHIP].sid) as FlagshipBuilding : null;
            string why = ammo == null ? "No such ammo." : factory == null || factory.level < ammo.needLevel ? "Flagship Factory level " + ammo.needLevel + " required."
                : p.ammoList.Count + 1 > factory.weaponAmount ? "flagship_ammo_full"
                : p.metal < ammo.useMetal ? "Not enough metal." : null;
            ByteBuffer b = Reply(1056);
            b.writeBool(why == null);
            if (why == null)
            {
                Item round = new Item { sid = ammo.sid, uid = s.World.NextUid() };
                Countdown c = new Countdown(ammo.buildTime, ammo.buildTime);
                p.ammoList.Add(round);
                p.ammoBuilds[round.uid] = c;
                p.metal -= ammo.useMetal;
                b.writeByte_(type); b.writeInt(round.uid); b.writeInt(p.metal);
                b.writeInt(round.uid); c.Write(b);
                ServerHost.Log(p.userId + " loads a round of " + ammo.name + " (" + round.uid + ")");
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // Unloads a round still in production -> 1057: metal refunded, its uid; a round done: why and the rounds.
        [Msg(3013, 2)]
        static void UnloadAmmo(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            Item round = p.ammoList.Find(a => a.uid == uid);
            Countdown c;
            string why = round == null ? "No such round." : !p.ammoBuilds.TryGetValue(uid, out c) || c.Remain <= 0 ? "The round is already made." : null;
            ByteBuffer b = Reply(1057);
            b.writeBool(why == null);
            if (why == null)
            {
                p.ammoList.Remove(round);
                p.ammoBuilds.Remove(uid);
                p.metal += ((Ammo)SampleFactory.ammoSample.get(round.sid)).useMetal;
                b.writeInt(p.metal); b.writeInt(uid);
                ServerHost.Log(p.userId + " unloads round " + uid);
            }
            else
            {
                b.writeUTF(why);
                p.WriteAmmoList(b);
            }
            s.Send(b);
        }

        // A round's production timer ran out on the client -> 1058 with its uid; early or unknown: why
        // and the rounds.
        [Msg(3009, 34)]
        static void AmmoMade(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            Countdown c;
            string why = !p.ammoBuilds.TryGetValue(uid, out c) ? "No such round in production." : c.Remain > ShipSlack ? "The round is not made yet." : null;
            ByteBuffer b = Reply(1058);
            b.writeBool(why == null);
            if (why == null)
            {
                p.ammoBuilds.Remove(uid);
                b.writeInt(uid);
                ServerHost.Log(p.userId + ": round " + uid + " is made");
            }
            else
            {
                b.writeUTF(why);
                p.WriteAmmoList(b);
            }
            s.Send(b);
        }

        // The next level of a tech of the player's (ammo or flagship), or why not.
        static string NextTech(PlayerState p, Dictionary<byte, short> techs, byte type, out Tech next)
        {
            short sid;
            Tech tech = techs.TryGetValue(type, out sid) ? SampleFactory.techSample.get(sid) as Tech : null;
            next = tech == null || tech.nextLevelSid == 0 ? null : SampleFactory.techSample.get(tech.nextLevelSid) as Tech;
            if (tech == null) return "No such tech.";
            if (next == null) return "The tech is at its top level.";
            if (p.BuildingLevel(Building.BLD_FLAGSHIP) < next.needBuildingLevel) return "Flagship Factory level " + next.needBuildingLevel + " required.";
            if (p.metal < next.levelUpMetal) return "Not enough metal.";
            return null;
        }

        // Ammo tech -> 1222 (at once): metal, the ammo type, the tech reached; the ammo of that type moves up.
        [Msg(3008, 2)]
        static void AmmoTechUp(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Tech next;
            string why = NextTech(p, p.ammoTechs, type, out next);
            ByteBuffer b = Reply(1222);
            b.writeBool(why == null);
            if (why == null)
            {
                Ammo ammo = (Ammo)SampleFactory.ammoSample.get(((AmmoTech)next).ammoSid);
                p.metal -= next.levelUpMetal;
                p.ammoTechs[type] = next.sid;
                p.ammos[ammo.ammoType] = ammo.sid;
                b.writeInt(p.metal); b.writeByte_(ammo.ammoType); b.writeShort(next.sid);
                ServerHost.Log(p.userId + " has " + next.name + " level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // Flagship tech -> 1223 (at once): metal, the flagship type, the tech reached; the flagship moves up.
        [Msg(3008, 3)]
        static void FlagshipTechUp(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Tech next;
            string why = NextTech(p, p.flagTechs, type, out next);
            ByteBuffer b = Reply(1223);
            b.writeBool(why == null);
            if (why == null)
            {
                Ship ship = (Ship)SampleFactory.shipSample.get(((FlagShipTech)next).shipSid);
                p.metal -= next.levelUpMetal;
                p.flagTechs[type] = next.sid;
                p.flagShips[ship.type] = ship.sid;
                b.writeInt(p.metal); b.writeByte_(ship.type); b.writeShort(next.sid);
                ServerHost.Log(p.userId + " has " + next.name + " level " + next.level);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // Finishes a flagship's repair now for coins -> 1065: coin; refused: why, coin, the flagships.
        [Msg(3009, 23)]
        static void FinishRepair(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Countdown c;
            p.repairs.TryGetValue(type, out c);
            int cost = c == null ? 0 : GameContents.getTimeCost(c.Remain);
            string why = c == null || c.Remain <= 0 ? "No repair under way." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1065);
            b.writeBool(why == null);
            if (why == null)
            {
                p.coin -= cost;
                p.repairs.Remove(type);
                b.writeInt(p.coin);
                ServerHost.Log(p.userId + " repairs flagship type " + type + " for " + cost + " coins");
            }
            else
            {
                b.writeUTF(why); b.writeInt(p.coin);
                p.WriteFlagShips(b);
            }
            s.Send(b);
        }

        // A repair's timer ran out on the client -> 1079; early or none: why, coin, the flagships.
        [Msg(3009, 24)]
        static void RepairEnd(Session s, ByteBuffer d)
        {
            byte type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Countdown c;
            string why = !p.repairs.TryGetValue(type, out c) ? "No repair under way." : c.Remain > ShipSlack ? "The repair is not done yet." : null;
            ByteBuffer b = Reply(1079);
            b.writeBool(why == null);
            if (why == null)
            {
                p.repairs.Remove(type);
                ServerHost.Log(p.userId + ": flagship type " + type + " is repaired");
            }
            else
            {
                b.writeUTF(why); b.writeInt(p.coin);
                p.WriteFlagShips(b);
            }
            s.Send(b);
        }

        // push 1080 <seconds>: each player's flagship in use is damaged and under repair that long; the
        // push carries the flagship with its repair (sid, Ship.flagShipBytesRead).
        static string PushShips(ServerHost server, string[] a)
        {
            int seconds;
            if (a.Length < 3 || !int.TryParse(a[2], out seconds) || seconds <= 0) return "push 1080 <repair seconds>";
            int sent = 0;
            lock (server.world)
            {
                Session[] list;
                lock (server.sessions) list = server.sessions.FindAll(x => x.isGame && x.player != null).ToArray();
                foreach (Session s in list)
                {
                    PlayerState p = s.player;
                    short sid;
                    if (!p.flagShips.TryGetValue(p.useFlagShipType, out sid)) continue;
                    p.repairs[p.useFlagShipType] = new Countdown(seconds, seconds);
                    ByteBuffer b = Reply(1080);
                    b.writeShort(sid);
                    p.WriteRepair(b, p.useFlagShipType);
                    s.Send(b);
                    sent++;
                }
            }
            return "pushed 1080 to " + sent + " player(s)";
        }

        // The ships of a type in a fleet.
        static int FleetShips(Formation f, byte type)
        {
            int n = 0;
            foreach (CombatUnit u in f.units) if (u.ShipSid == type && type != 0) n++;
            return n;
        }

        // How many ships of its type a fleet holds at most: its stargate's popNum, 27 at most.
        static int FleetRoom(PlayerState p, Formation f, Ship ship)
        {
            PortalBuilding gate = p.buildings.ContainsKey(f.bindBldType) ? SampleFactory.buildingSample.get(p.buildings[f.bindBldType].sid) as PortalBuilding : null;
            return gate == null || ship == null || ship.needPop <= 0 ? 0 : Mathf.Clamp(gate.popNum / ship.needPop, 0, 27);
        }

        // Puts up to n ships of the fleet's type in its empty places, front rows first; gives how many.
        static int FillFleet(Formation f, int n)
        {
            int put = 0;
            for (int h = 0; h < f.H; h++)
                for (int w = f.W - 1; w >= 0; w--)
                    for (int l = 0; l < f.L && put < n; l++)
                        if (f.units[h, l, w].ShipSid == 0) { f.units[h, l, w].ShipSid = f.useShipType; put++; }
            return put;
        }

        static Formation Fleet(PlayerState p, byte bindBldType)
        {
            return p.fleets.Find(f => f.bindBldType == bindBldType);
        }

        // An edited fleet comes back as Formation.bytesWrite wrote it -> 1006; refused: why and the whole
        // player record. Ships taken out go back to the hangar (the client hears their count with the next
        // fill, 1143, or the next record: 1006 says nothing more).
        [Msg(3003, 2)]
        static void SaveFleet(Session s, ByteBuffer d)
        {
            Formation edit = new Formation().bytesRead(d);
            PlayerState p = s.player;
            if (p == null) return;
            Formation f = Fleet(p, edit.bindBldType);
            int before = f == null ? 0 : FleetShips(f, f.useShipType), after = f == null ? 0 : FleetShips(edit, f.useShipType);
            string why = f == null ? "No such fleet."
                : edit.H != f.H || edit.L != f.L || edit.W != f.W || edit.useShipType != f.useShipType || after != edit.getUnitCount() ? "The fleet's layout does not fit."
                : after > before && after - before > p.ships[f.useShipType].count ? "Not enough ships in the hangar."
                : edit.name.Length > 20 ? "The fleet name is too long." : null;
            ByteBuffer b = Reply(1006);
            b.writeBool(why == null);
            if (why == null)
            {
                f.name = edit.name;
                f.units = edit.units;
                if (before != after) p.ships[f.useShipType].count += (short)(before - after);
                ServerHost.Log(p.userId + " saves fleet \"" + f.name + "\" with " + after + " ship(s)");
            }
            else
            {
                b.writeUTF(why);
                p.Write(b);
            }
            s.Send(b);
        }

        // Chooses a fleet's ship type (the same type again: fills it) -> 1143: the fleet, the type whose
        // ships went back to the hangar and the type taken from it, each with its hangar count.
        [Msg(3003, 6)]
        static void FleetShipType(Session s, ByteBuffer d)
        {
            byte bindBldType = d.readByte_(), type = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Formation f = Fleet(p, bindBldType);
            Ship ship = p.ShipOf(type);
            string why = f == null ? "No such fleet." : ship == null || ship.kind != Ship.KIND_NORMAL ? "No such ship." : FleetRoom(p, f, ship) == 0 ? "need_transferStation" : null;
            ByteBuffer b = Reply(1143);
            b.writeBool(why == null);
            if (why == null)
            {
                byte removed = 0;
                if (f.useShipType != type && f.useShipType != 0)
                {
                    removed = f.useShipType;
                    p.ships[removed].count += (short)FleetShips(f, removed);
                    foreach (CombatUnit u in f.units) u.ShipSid = 0;
                }
                f.useShipType = type;
                int put = FillFleet(f, Math.Min(p.ships[type].count, FleetRoom(p, f, ship) - FleetShips(f, type)));
                p.ships[type].count -= (short)put;
                b.writeByte_(bindBldType);
                f.bytesWrite(b);
                b.writeByte_(removed);
                if (removed != 0) b.writeShort(p.ships[removed].count);
                byte taken = put > 0 || removed != 0 ? type : (byte)0;
                b.writeByte_(taken);
                if (taken != 0) b.writeShort(p.ships[type].count);
                ServerHost.Log(p.userId + "'s fleet " + bindBldType + " flies " + ship.name + " (" + FleetShips(f, type) + ")");
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // Buys the ships a fleet misses, as many as the hangar has room for, for metal and the coins of
        // their build time -> 1144: metal, coin, the fleet.
        [Msg(3003, 7)]
        static void BuyFleetShips(Session s, ByteBuffer d)
        {
            byte bindBldType = d.readByte_();
            PlayerState p = s.player;
            if (p == null) return;
            Formation f = Fleet(p, bindBldType);
            Ship ship = f == null ? null : p.ShipOf(f.useShipType);
            int missing = ship == null ? 0 : FleetRoom(p, f, ship) - FleetShips(f, ship.type);
            int n = ship == null ? 0 : Math.Min(missing, (p.HangarRoom() - p.HangarUsed()) / ship.needPop);
            int coin = ship == null ? 0 : GameContents.getTimeCost(n * ship.buildTime);
            string why = ship == null ? "Choose the fleet's ships first." : missing <= 0 ? "The fleet is full."
                : n <= 0 ? "not_enough_cap" : p.metal < n * ship.needMetal ? "Not enough metal." : p.coin < coin ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1144);
            b.writeBool(why == null);
            if (why == null)
            {
                p.metal -= n * ship.needMetal;
                p.coin -= coin;
                FillFleet(f, n);
                b.writeInt(p.metal); b.writeInt(p.coin); b.writeByte_(bindBldType);
                f.bytesWrite(b);
                ServerHost.Log(p.userId + " buys " + n + " " + ship.name + " for fleet " + bindBldType);
            }
            else b.writeUTF(why);
            s.Send(b);
        }
    }
}
