// Stand-in for the game's servers: the colony stations' part of a player's state: turrets
// installed on the bases, the defence layout, a running colonize-ship upgrade, refinery speed-ups
// and collector-ship upgrades, turrets being built or upgraded, space hulks; the parts of the player
// record (1001) and of the station record (ColonizeStation.bytesRead) they fill; and the rules the
// colony handlers (Handlers.Colony.cs) check, taken from the game's own tables.
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

namespace Server
{
    public class Defender
    {
        public int uid;
        public byte type;
        public Vector3 position;
    }

    public class Hulk
    {
        public int uid;
        public byte tonsLevel;
        public Vector3 position;
    }

    public partial class StationState
    {
        public Dictionary<byte, Item> turrets = new Dictionary<byte, Item>();
        public List<Defender> defenders = new List<Defender>();
        public Countdown upgrade;
    }

    public partial class RefineryState
    {
        public Countdown speedUp;
        public Dictionary<int, Countdown> shipUps = new Dictionary<int, Countdown>();
    }

    public partial class PlayerState
    {
        public const int SpeedUpSeconds = 3600;
        public Dictionary<int, Countdown> turretBuilds = new Dictionary<int, Countdown>();
        public Dictionary<int, Countdown> turretUpgrades = new Dictionary<int, Countdown>();
        public List<Hulk> hulks = new List<Hulk>();

        // A new player holds a laser turret, and two wrecks drift by the home planet.
        partial void NewColony(World world)
        {
            fortList.Add(new Item { sid = 501, uid = world.NextUid() });
            hulks.Add(new Hulk { uid = world.NextUid(), tonsLevel = 1, position = new Vector3(8, 2, 5) });
            hulks.Add(new Hulk { uid = world.NextUid(), tonsLevel = 2, position = new Vector3(-6, -3, 9) });
        }

        public static Fort Fort(short sid)
        {
            return Get(SampleFactory.fortSample, sid);
        }

        // The station as the client sees it: its table row with the abilities it has.
        public static ColonizeStation Sample(StationState s)
        {
            ColonizeStation cs = (ColonizeStation)SampleFactory.colonizeStation.getInstance(s.sid);
            foreach (short sid in s.abilities)
            {
                Ability a = Get(SampleFactory.abilitySample, sid);
                cs.abilitys[a.type] = a;
            }
            cs.initUnlockList();
            return cs;
        }

        public RefineryState Refinery(StationState s, byte type)
        {
            return s.refineries.Find(r => Get(SampleFactory.buildingSample, r.sid).type == type);
        }

        public Building HomeBuilding(byte type)
        {
            BuildingState b;
            return buildings.TryGetValue(type, out b) ? Get(SampleFactory.buildingSample, b.sid) : null;
        }

        public bool HaveScv()
        {
            return scvCount < scvMaxCount;
        }

        // What a refinery holds: its collector ships' proResource per hour since the last collect, twice
        // that while sped up, up to its cap.
        public static int Output(RefineryState r)
        {
            RefineBuilding rb = (RefineBuilding)Get(SampleFactory.buildingSample, r.sid);
            int pro = Pro(r);
            DateTime now = DateTime.UtcNow;
            double hours = (now - r.collected).TotalHours;
            if (r.speedUp != null)
            {
                DateTime from = r.speedUp.end.AddSeconds(-r.speedUp.all), to = r.speedUp.end < now ? r.speedUp.end : now;
                if (from < r.collected) from = r.collected;
                if (to > from) hours += (to - from).TotalHours;
            }
            return (int)Math.Min(rb.resourceCap, hours * pro);
        }

        public static int Pro(RefineryState r)
        {
            int pro = 0;
            foreach (Item ship in r.ships) pro += Get(SampleFactory.refineShipSample, ship.sid).proResource;
            return pro;
        }

        public int ShipPop(byte type)
        {
            ShipState ship;
            return ships.TryGetValue(type, out ship) ? Get(SampleFactory.shipSample, ship.sid).needPop : 0;
        }

        // Station record, after the refineries: turrets, defending ships, the upgrade under way.
        void WriteDefence(ByteBuffer b, StationState s)
        {
            b.writeByte_((byte)s.turrets.Count);
            foreach (KeyValuePair<byte, Item> t in s.turrets) WriteFort(b, t.Value, t.Key);
            b.writeShort((short)s.defenders.Count);
            foreach (Defender d in s.defenders)
            {
                b.writeInt(d.uid);
                b.writeFloat(d.position.x); b.writeFloat(d.position.y); b.writeFloat(d.position.z);
                b.writeByte_(d.type);
            }
            bool up = s.upgrade != null;
            b.writeBool(up);
            if (up)
            {
                b.writeInt(s.uid);
                s.upgrade.Write(b);
            }
        }

        // i16 sid, then Fort.bytesRead: uid, base index, advance level, abilities.
        public static void WriteFort(ByteBuffer b, Item f, byte index)
        {
            Fort(f.sid);
            b.writeShort(f.sid); b.writeInt(f.uid); b.writeByte_(index); b.writeByte_(0); b.writeByte_(0);
        }

        // RefineShip.bytesRead after the uid: an upgrade under way (RefineShipUpEvent).
        static void WriteRefineShipUp(ByteBuffer b, int stationUid, RefineryState r, Item ship)
        {
            Countdown up;
            bool on = r.shipUps.TryGetValue(ship.uid, out up);
            b.writeBool(on);
            if (!on) return;
            b.writeInt(stationUid); b.writeByte_(Get(SampleFactory.buildingSample, r.sid).type); b.writeInt(ship.uid);
            up.Write(b);
        }

        // RefineBuilding.bytesRead, last: a speed-up under way (RefineSpeedUpEvent).
        static void WriteSpeedUp(ByteBuffer b, RefineryState r)
        {
            bool on = r.speedUp != null && r.speedUp.Remain > 0;
            b.writeBool(on);
            if (!on) return;
            b.writeByte_(Get(SampleFactory.buildingSample, r.sid).type);
            r.speedUp.Write(b);
        }

        // Parts 21 and 22: turrets being built (sid, uid) and upgraded (uid).
        void WriteTurretTimers(ByteBuffer b)
        {
            b.writeByte_((byte)turretBuilds.Count);
            foreach (KeyValuePair<int, Countdown> t in turretBuilds)
            {
                b.writeShort(fortList.Find(f => f.uid == t.Key).sid); b.writeInt(t.Key);
                t.Value.Write(b);
            }
            b.writeByte_((byte)turretUpgrades.Count);
            foreach (KeyValuePair<int, Countdown> t in turretUpgrades)
            {
                b.writeInt(t.Key);
                t.Value.Write(b);
            }
        }

        // Part 26: the space hulks.
        void WriteHulks(ByteBuffer b)
        {
            b.writeByte_((byte)hulks.Count);
            foreach (Hulk h in hulks)
            {
                b.writeInt(h.uid); b.writeByte_(h.tonsLevel);
                b.writeFloat(h.position.x); b.writeFloat(h.position.y); b.writeFloat(h.position.z);
            }
        }
    }
}
