// Stand-in for the game's servers: what they keep for the ships: each factory's build
// queue (the head ship builds from headStart on), the tech under research, each turret type's evolve
// (advance and abilities raised), the rounds of ammo still in production and the flagship repairs; and
// these parts as the player record and the replies write them.
using System;
using System.Collections.Generic;
using TorleVan.Net;

namespace Server
{
    // A batch of one ship type in a factory queue, as ShipBuildData reads it.
    public class BuildEntry
    {
        public byte type;
        public short count;
        public int order, buildTime;
    }

    public class BuildQueue
    {
        public List<BuildEntry> entries = new List<BuildEntry>();
        public DateTime headStart;

        // Seconds the head ship has been building.
        public int Elapsed { get { return entries.Count == 0 ? 0 : (int)(DateTime.UtcNow - headStart).TotalSeconds; } }

        public int Remain
        {
            get
            {
                int all = 0;
                foreach (BuildEntry e in entries) all += e.count * e.buildTime;
                return Math.Max(0, all - Elapsed);
            }
        }
    }

    // A tech under research: the sid it reaches and its countdown.
    public class TechResearch
    {
        public short sid;
        public Countdown time;
    }

    public partial class PlayerState
    {
        public readonly Dictionary<byte, BuildQueue> queues = new Dictionary<byte, BuildQueue>();
        public int buildOrder;
        public readonly Dictionary<byte, TechResearch> research = new Dictionary<byte, TechResearch>();
        public readonly Dictionary<int, Countdown> ammoBuilds = new Dictionary<int, Countdown>();
        public readonly Dictionary<byte, Countdown> repairs = new Dictionary<byte, Countdown>();
        public readonly Dictionary<byte, ShipState> turretEvolve = new Dictionary<byte, ShipState>();

        public ShipState TurretEvolve(byte type)
        {
            ShipState st;
            if (!turretEvolve.TryGetValue(type, out st)) turretEvolve[type] = st = new ShipState();
            return st;
        }

        // The queue of the factory building of that type.
        public BuildQueue Queue(byte factoryType)
        {
            BuildQueue q;
            if (!queues.TryGetValue(factoryType, out q)) queues[factoryType] = q = new BuildQueue();
            return q;
        }

        public Ship ShipOf(byte type)
        {
            ShipState st;
            return ships.TryGetValue(type, out st) ? Get(SampleFactory.shipSample, st.sid) : null;
        }

        public int BuildingLevel(byte type)
        {
            BuildingState st;
            return buildings.TryGetValue(type, out st) ? Get(SampleFactory.buildingSample, st.sid).level : 0;
        }

        // Hangar room and room taken (ships and ships queued), as Player.getMaxShipCap/getCurrentShipCap count them.
        public int HangarRoom()
        {
            int cap = 0;
            foreach (BuildingState st in buildings.Values)
            {
                HangarBuilding h = Get(SampleFactory.buildingSample, st.sid) as HangarBuilding;
                if (h != null) cap += h.storePop;
            }
            return cap;
        }

        public int HangarUsed()
        {
            int pop = 0;
            foreach (ShipState s in ships.Values) pop += s.count * Get(SampleFactory.shipSample, s.sid).needPop;
            foreach (BuildQueue q in queues.Values)
                foreach (BuildEntry e in q.entries) pop += e.count * ShipOf(e.type).needPop;
            return pop;
        }

        // Takes one ship off the head of the queue: the next one starts where it ended.
        public void PopHead(BuildQueue q)
        {
            BuildEntry head = q.entries[0];
            q.headStart = q.headStart.AddSeconds(head.buildTime);
            if (--head.count <= 0) q.entries.RemoveAt(0);
        }

        public void WriteEntry(ByteBuffer b, BuildQueue q, BuildEntry e)
        {
            b.writeByte_(e.type); b.writeShort(e.count); b.writeInt(e.order); b.writeInt(e.buildTime);
            b.writeInt(q.entries.IndexOf(e) == 0 ? q.Elapsed : 0); b.writeInt(e.count * e.buildTime);
        }

        // One ShipFactoryPipeline: its index, the factory type, the queue.
        public void WritePipeline(ByteBuffer b, byte factoryType)
        {
            BuildQueue q = Queue(factoryType);
            b.writeByte_((byte)pipelines.IndexOf(factoryType)); b.writeByte_(factoryType);
            b.writeByte_((byte)q.entries.Count);
            foreach (BuildEntry e in q.entries) WriteEntry(b, q, e);
        }

        public void WritePipelines(ByteBuffer b)
        {
            b.writeByte_((byte)pipelines.Count);
            foreach (byte type in pipelines) WritePipeline(b, type);
        }

        // What Ship.bytesRead (and Fort.bytesRead after its uid and index) reads: advance, count, abilities raised.
        public static void WriteEvolve(ByteBuffer b, ShipState s, bool count)
        {
            b.writeByte_(s.advanceLevel);
            if (count) b.writeShort(s.count);
            b.writeByte_((byte)s.abilities.Count);
            foreach (short sid in s.abilities) b.writeShort(sid);
        }

        // Part 19 of the player record: one turret per type, with its evolve.
        public void WriteTurretTypes(ByteBuffer b)
        {
            b.writeByte_((byte)forts.Count);
            foreach (Item f in forts.Values)
            {
                b.writeShort(f.sid); b.writeInt(f.uid); b.writeByte_(0);
                WriteEvolve(b, TurretEvolve(Get(SampleFactory.fortSample, f.sid).type), false);
            }
        }

        // TechUpgradeEvent: tech type, remaining and all seconds.
        public static void WriteResearch(ByteBuffer b, byte techType, TechResearch r)
        {
            b.writeByte_(techType); r.time.Write(b);
        }

        // Part 12 of the player record: each research with the sid it reaches.
        public void WriteResearches(ByteBuffer b)
        {
            b.writeByte_((byte)research.Count);
            foreach (KeyValuePair<byte, TechResearch> r in research)
            {
                b.writeShort(r.Value.sid);
                WriteResearch(b, r.Key, r.Value);
            }
        }

        // Ship.flagShipBytesRead: the repair under way, as FlagshipRepairEvent reads it.
        public void WriteRepair(ByteBuffer b, byte type)
        {
            Countdown c;
            bool on = repairs.TryGetValue(type, out c) && c.Remain > 0;
            b.writeBool(on);
            if (on) { b.writeByte_(type); c.Write(b); }
        }
    }
}
