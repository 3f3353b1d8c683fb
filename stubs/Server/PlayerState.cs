// Stand-in for the game's servers: one player's state in plain fields, a new player built from the
// data tables, and Write, which puts it in the player record of reply 1001 in the layout of the
// comment at the top of src/Player.cs (parts 1-31). Sids go out through the table sample's own
// writer (Sample.bytesWrite), so a sid missing from the tables fails here rather than on the client.
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

namespace Server
{
    // A countdown, written as TimeEvent reads it: remaining seconds, then all seconds.
    public class Countdown
    {
        public DateTime end;
        public int all;

        public Countdown(int remain, int all)
        {
            this.all = all;
            end = DateTime.UtcNow.AddSeconds(remain);
        }

        public int Remain
        {
            get { return Math.Max(0, (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds)); }
        }

        public void Write(ByteBuffer b)
        {
            b.writeInt(Remain);
            b.writeInt(all);
        }
    }

    public class BuildingState
    {
        public short sid;
        public Countdown upgrade;
        public bool isBorn;
    }

    public class ShipState
    {
        public short sid;
        public short count;
        public byte advanceLevel;
        public List<short> abilities = new List<short>();
    }

    public class Item
    {
        public short sid;
        public int uid;
    }

    public partial class RefineryState
    {
        public short sid;
        public Vector3 position;
        public List<Item> ships = new List<Item>();
        public byte state;
        public DateTime collected = DateTime.UtcNow;
    }

    public partial class StationState
    {
        public short sid;
        public int uid;
        public byte advanceLevel;
        public ColonizeStation.State state;
        public int planetId;
        public List<short> abilities = new List<short>();
        public List<RefineryState> refineries = new List<RefineryState>();
        public short skinSid;
    }

    public partial class PlayerState
    {
        public readonly string userId;
        public string roleName = "";
        public string lang = "EN";
        public byte loadPlatform;
        public DateTime lastLogin;
        public short levelSid = 1, honorSid = 71;
        public int exp, coin = 1000, metal = 5000, crystal = 5000, energy = 100, corpsMerit = 500;
        public int slgEnergy = 10, slgEnergyCap = 10, score;
        public byte scvCount, scvMaxCount = 2;
        public bool isAlreadyBuyScv;
        public Countdown safeTime = new Countdown(86400, 86400);
        public byte energyBuyCount;
        public Countdown energyBuyPeriod;
        public string corpsId = "";
        public Dictionary<byte, BuildingState> buildings = new Dictionary<byte, BuildingState>();
        public List<StationState> stations = new List<StationState>();
        public List<short> skins = new List<short>();
        public Dictionary<byte, short> shipTechs = new Dictionary<byte, short>();
        public Dictionary<byte, ShipState> ships = new Dictionary<byte, ShipState>();
        public List<byte> pipelines = new List<byte>();
        public List<Formation> fleets = new List<Formation>();
        public Dictionary<byte, short> ammoTechs = new Dictionary<byte, short>();
        public Dictionary<byte, short> ammos = new Dictionary<byte, short>();
        public List<Item> ammoList = new List<Item>();
        public Dictionary<byte, short> flagShips = new Dictionary<byte, short>();
        public byte useFlagShipType;
        public Dictionary<byte, short> flagTechs = new Dictionary<byte, short>();
        public Dictionary<byte, Item> forts = new Dictionary<byte, Item>();
        public List<Item> fortList = new List<Item>();
        public Dictionary<short, int> missions = new Dictionary<short, int>();
        public Dictionary<short, int> achievements = new Dictionary<short, int>();
        public List<short> fieldStars = new List<short>();
        public List<Mail> mails = new List<Mail>();
        public Dictionary<short, int> monthCards = new Dictionary<short, int>();
        public Dictionary<short, bool> dayGifts = new Dictionary<short, bool>();

        // A new player, as /work/DATA.md suggests: the home buildings, a free colony station of each
        // colony-ship type with both refineries, the level-1 ships, techs and ammo, two flagships (the
        // first flown) and one formation.
        public PlayerState(World world, string userId)
        {
            this.userId = userId;
            DateTime now = DateTime.UtcNow;
            int toMidnight = (int)(now.Date.AddDays(1) - now).TotalSeconds;
            energyBuyPeriod = new Countdown(toMidnight, 86400);
            foreach (short sid in new short[] { 101, 7001, 5201, 5701, 2101, 5101, 7201, 701, 601 })
            {
                Building b = Get(SampleFactory.buildingSample, sid);
                buildings[b.type] = new BuildingState { sid = sid };
                if (b is FactoryBuilding) pipelines.Add(b.type);
            }

            foreach (short stationSid in new short[] { 811, 813 })
            {
                ColonizeStation cs = Get(SampleFactory.colonizeStation, stationSid);
                StationState station = new StationState { sid = cs.sid, uid = world.NextUid(), state = ColonizeStation.State.FREE, planetId = 1, skinSid = cs.defaultSkinSid };
                station.abilities.AddRange(new short[] { 16, 18 });
                float x = 6;
                foreach (short sid in new short[] { 2301, 2401 })
                {
                    RefineryState r = new RefineryState { sid = sid, position = new Vector3(x, 0, 0) };
                    r.ships.Add(new Item { sid = 551, uid = world.NextUid() });
                    station.refineries.Add(r);
                    x = -x;
                }
                stations.Add(station);
                skins.Add(cs.defaultSkinSid);
            }

            foreach (short sid in new short[] { 1001, 1003 }) shipTechs[Get(SampleFactory.techSample, sid).type] = sid;
            ships[Get(SampleFactory.shipSample, 301).type] = new ShipState { sid = 301, count = 10 };
            ships[Get(SampleFactory.shipSample, 401).type] = new ShipState { sid = 401 };

            Formation f = new Formation();
            f.bindBldType = Building.BLD_STARGATE;
            f.useShipType = Get(SampleFactory.shipSample, 301).type;
            for (int h = 0; h < f.H; h++)
                for (int l = 0; l < f.L; l++)
                    for (int w = 0; w < f.W; w++)
                        f.units[h, l, w] = new CombatUnit(0, h == 0 && w == 1 ? f.useShipType : (byte)0, Vector3.zero);
            fleets.Add(f);

            foreach (short sid in new short[] { 1201, 1203 }) ammoTechs[Get(SampleFactory.techSample, sid).type] = sid;
            foreach (short sid in new short[] { 31, 33 }) ammos[Get(SampleFactory.ammoSample, sid).Type] = sid;
            ammoList.Add(new Item { sid = 31, uid = world.NextUid() });
            foreach (short sid in new short[] { 201, 203 }) flagShips[Get(SampleFactory.shipSample, sid).type] = sid;
            useFlagShipType = Get(SampleFactory.shipSample, 201).type;
            foreach (short sid in new short[] { 1101, 1103 }) flagTechs[Get(SampleFactory.techSample, sid).type] = sid;
            forts[Get(SampleFactory.fortSample, 501).type] = new Item { sid = 501, uid = world.NextUid() };

            missions[51] = 0;
            achievements[81] = 0;
            achievements[83] = 0;
            fieldStars.Add(1);
            mails.Add(new Mail { uid = world.NextUid(), sender = "Fleet Command", title = "Welcome, Commander", contents = "Your colony ship is ready to launch.", leftTime = 7 * 86400 });
            foreach (MonthCard card in SampleFactory.monthCardSample)
            {
                // Only month cards bought are listed (the client takes a card listed as bought).
                if (card.type == 0) dayGifts[card.sid] = false;
            }
            NewColony(world);
        }

        partial void NewColony(World world);

        // A mission held: its sid, whether it can be replaced, no resource type, its progress.
        public void WriteMission(ByteBuffer b, short sid)
        {
            Mission m = Get(SampleFactory.missionSample, sid);
            m.bytesWrite(b);
            b.writeBool(Replaceable(m)); b.writeByte_(0); b.writeInt(missions[sid]);
        }

        // Side missions (type 2) can be replaced by another.
        public static bool Replaceable(Mission m)
        {
            return m.type == 2;
        }

        public StationState Station(int uid)
        {
            return stations.Find(s => s.uid == uid);
        }

        static T Get<T>(SampleContext<T> table, short sid) where T : Sample
        {
            T s = table.get(sid) as T;
            if (s == null) throw new InvalidOperationException("no " + typeof(T).Name + " sample " + sid);
            return s;
        }

        // Military rank of a score: the highest rank whose minScore it reaches.
        public static short HonorOf(int score)
        {
            short sid = 0;
            int best = -1;
            foreach (MilitaryRank r in SampleFactory.miltaryRank)
            {
                if (score >= r.minScore && r.minScore > best) { best = r.minScore; sid = r.sid; }
            }
            return sid;
        }

        public void Write(ByteBuffer b)
        {
            // 1
            b.writeUTF(userId); b.writeUTF(roleName); b.writeShort(levelSid); b.writeInt(exp);
            b.writeInt(coin); b.writeInt(metal); b.writeInt(crystal); b.writeInt(energy);
            b.writeInt(corpsMerit); b.writeInt(slgEnergy); b.writeInt(slgEnergyCap); b.writeInt(score);
            b.writeShort(honorSid); b.writeByte_(scvCount); b.writeByte_(scvMaxCount); b.writeBool(isAlreadyBuyScv);
            // 2, 3
            bool safe = safeTime != null && safeTime.Remain > 0;
            b.writeBool(safe);
            if (safe) safeTime.Write(b);
            b.writeByte_(energyBuyCount); energyBuyPeriod.Write(b);
            // 4: the corps id, then the corps (PlayerState.Corps.cs)
            WriteCorps(b);
            // 5
            WriteBuildings(b);
            // 6, 7
            WriteStations(b);
            WriteSkins(b);
            // 8, 9
            WriteTechs(b, shipTechs);
            WriteShips(b);
            // 10: one pipeline per factory building with its queue (PlayerState.Ships.cs)
            WritePipelines(b);
            // 11
            WriteFleets(b);
            // 12: tech research under way
            WriteResearches(b);
            // 13-18
            WriteTechs(b, ammoTechs);
            b.writeByte_((byte)ammos.Count);
            foreach (short sid in ammos.Values) Get(SampleFactory.ammoSample, sid).bytesWrite(b);
            WriteAmmoList(b);
            WriteFlagShips(b);
            b.writeByte_(useFlagShipType);
            WriteTechs(b, flagTechs);
            // 19, 20: Fort.bytesWrite writes type, uid and index, not this record, so the sid goes by hand.
            WriteTurretTypes(b);
            WriteForts(b, fortList);
            // 21, 22: turrets being built or upgraded
            WriteTurretTimers(b);
            // 23-26
            b.writeByte_((byte)missions.Count);
            foreach (short sid in missions.Keys) WriteMission(b, sid);
            b.writeByte_((byte)achievements.Count);
            foreach (KeyValuePair<short, int> a in achievements)
            {
                Get(SampleFactory.achievmentSample, a.Key).bytesWrite(b);
                b.writeInt(a.Value);
            }
            // FieldStar.bytesWrite writes the sid and the score only.
            b.writeByte_((byte)fieldStars.Count);
            foreach (short sid in fieldStars)
            {
                FieldStar star = Get(SampleFactory.fieldStarSample, sid);
                b.writeShort(sid); b.writeBool(false); b.writeByte_(StarScore(sid));
                b.writeInt(star.metalReward); b.writeInt(star.crystalReward); b.writeBool(false);
            }
            WriteHulks(b);
            // 27
            b.writeByte_((byte)mails.Count);
            foreach (Mail m in mails)
            {
                b.writeInt(m.uid); b.writeBool(m.isRead); b.writeUTF(m.sender); b.writeUTF(m.title);
                b.writeUTF(m.contents); b.writeInt(m.leftTime); b.writeInt(m.coinCount);
            }
            // 28: battle reports (PlayerState.Battle.cs); 29: safe-time cool-downs (PlayerState.Social.cs)
            WriteReports(b);
            WriteSafeTimeCDs(b);
            // 30, 31
            WriteMonthCards(b);
        }

        // Also the month cards push (2057).
        public void WriteMonthCards(ByteBuffer b)
        {
            b.writeByte_((byte)monthCards.Count);
            foreach (KeyValuePair<short, int> c in monthCards)
            {
                Get(SampleFactory.monthCardSample, c.Key).bytesWrite(b);
                b.writeInt(c.Value);
            }
            b.writeByte_((byte)dayGifts.Count);
            foreach (KeyValuePair<short, bool> g in dayGifts)
            {
                Get(SampleFactory.monthCardSample, g.Key).bytesWrite(b);
                b.writeBool(g.Value);
            }
        }

        // Parts written on their own too (1047, 1048, 1062, 1230... reuse them).
        public void WriteBuildings(ByteBuffer b)
        {
            b.writeByte_((byte)buildings.Count);
            foreach (KeyValuePair<byte, BuildingState> kv in buildings)
            {
                Get(SampleFactory.buildingSample, kv.Value.sid).bytesWrite(b);
                WriteBuildingEvent(b, kv.Key, kv.Value.upgrade, kv.Value.isBorn);
            }
        }

        static void WriteBuildingEvent(ByteBuffer b, byte type, Countdown upgrade, bool isBorn)
        {
            b.writeBool(upgrade != null);
            if (upgrade == null) return;
            b.writeByte_(type); b.writeBool(isBorn); upgrade.Write(b);
        }

        public void WriteStations(ByteBuffer b)
        {
            b.writeByte_((byte)stations.Count);
            foreach (StationState s in stations)
            {
                Get(SampleFactory.colonizeStation, s.sid).bytesWrite(b);
                WriteStation(b, s);
            }
        }

        // One station after its sid: what ColonizeStation.bytesRead reads.
        public void WriteStation(ByteBuffer b, StationState s)
        {
            b.writeByte_(s.advanceLevel); b.writeInt(s.uid); b.writeByte_((byte)s.state); b.writeInt(s.planetId);
            b.writeByte_((byte)s.abilities.Count);
            foreach (short sid in s.abilities) Get(SampleFactory.abilitySample, sid).bytesWrite(b);
            b.writeByte_((byte)s.refineries.Count);
            foreach (RefineryState r in s.refineries) WriteRefinery(b, s.uid, r);
            // forts installed, defending ships (i16 count), upgrade under way (PlayerState.Colony.cs)
            WriteDefence(b, s);
            b.writeShort(s.skinSid);
        }

        // A colony refinery: its sid, then what RefineBuilding.bytesRead reads (the upgrade under way:
        // PlayerState.Buildings.cs).
        public static void WriteRefinery(ByteBuffer b, int stationUid, RefineryState r)
        {
            Get(SampleFactory.buildingSample, r.sid).bytesWrite(b);
            b.writeFloat(r.position.x); b.writeFloat(r.position.y); b.writeFloat(r.position.z);
            b.writeByte_((byte)r.ships.Count);
            foreach (Item ship in r.ships)
            {
                Get(SampleFactory.refineShipSample, ship.sid).bytesWrite(b);
                b.writeInt(ship.uid); WriteRefineShipUp(b, stationUid, r, ship);
            }
            b.writeByte_(r.state);
            WriteRefineUpgrade(b, stationUid, r);
            WriteSpeedUp(b, r);
        }

        public void WriteSkins(ByteBuffer b)
        {
            b.writeByte_((byte)skins.Count);
            foreach (short sid in skins) Get(SampleFactory.colonizeSkinSample, sid).bytesWrite(b);
        }

        public static void WriteTechs(ByteBuffer b, Dictionary<byte, short> techs)
        {
            b.writeByte_((byte)techs.Count);
            foreach (short sid in techs.Values) Get(SampleFactory.techSample, sid).bytesWrite(b);
        }

        public void WriteShips(ByteBuffer b)
        {
            b.writeByte_((byte)ships.Count);
            foreach (ShipState s in ships.Values)
            {
                Get(SampleFactory.shipSample, s.sid).bytesWrite(b);
                b.writeByte_(s.advanceLevel); b.writeShort(s.count);
                b.writeByte_((byte)s.abilities.Count);
                foreach (short sid in s.abilities) Get(SampleFactory.abilitySample, sid).bytesWrite(b);
            }
        }

        public void WriteFleets(ByteBuffer b)
        {
            b.writeByte_((byte)fleets.Count);
            foreach (Formation f in fleets) f.bytesWrite(b);
        }

        public void WriteAmmoList(ByteBuffer b)
        {
            b.writeByte_((byte)ammoList.Count);
            foreach (Item a in ammoList)
            {
                Get(SampleFactory.ammoSample, a.sid).bytesWrite(b);
                b.writeInt(a.uid);
            }
        }

        public void WriteFlagShips(ByteBuffer b)
        {
            b.writeByte_((byte)flagShips.Count);
            foreach (KeyValuePair<byte, short> f in flagShips)
            {
                Get(SampleFactory.shipSample, f.Value).bytesWrite(b);
                WriteRepair(b, f.Key);
            }
        }

        static void WriteForts(ByteBuffer b, IEnumerable<Item> list)
        {
            List<Item> items = new List<Item>(list);
            b.writeByte_((byte)items.Count);
            foreach (Item f in items)
            {
                Get(SampleFactory.fortSample, f.sid);
                b.writeShort(f.sid); b.writeInt(f.uid); b.writeByte_(0); b.writeByte_(0); b.writeByte_(0);
            }
        }
    }
}
