// Stand-in for the game's servers: what they keep for the buildings: the
// upgrade under way on a colony refinery, the builder robots busy, the store caps, and the exp and
// level the finished buildings give.
using System;
using TorleVan.Net;

namespace Server
{
    public partial class RefineryState
    {
        public Countdown upgrade;
        public bool isBorn;
    }

    public partial class PlayerState
    {
        public static Building BuildingSample(short sid)
        {
            return SampleFactory.buildingSample.get(sid) as Building;
        }

        // The level an upgrade of sid reaches (a new building: its own level), or null at the top.
        public static Building UpgradeTarget(short sid, bool isBorn)
        {
            Building b = BuildingSample(sid);
            return isBorn ? b : b.nextLevelSid == 0 ? null : BuildingSample(b.nextLevelSid);
        }

        // The level reached by an upgrade, which ends now: its robot comes back, its exp is the player's;
        // a new command centre level fills the energy to its cap, as the client's status bar does.
        public Building FinishUpgrade(BuildingState st)
        {
            Building reached = UpgradeTarget(st.sid, st.isBorn);
            st.sid = reached.sid;
            st.upgrade = null;
            st.isBorn = false;
            if (scvCount > 0) scvCount--;
            AddExp(reached.exp);
            if (reached is CenterBuilding) energy = ((CenterBuilding)reached).energyCap;
            return reached;
        }

        public Building FinishUpgrade(RefineryState r)
        {
            Building reached = UpgradeTarget(r.sid, r.isBorn);
            r.sid = reached.sid;
            r.upgrade = null;
            r.isBorn = false;
            if (scvCount > 0) scvCount--;
            AddExp(reached.exp);
            return reached;
        }

        // Upgrades whose time ran out while the player was away are done by the time it logs in (a new
        // shipyard with its pipeline).
        public void FinishDue()
        {
            foreach (BuildingState st in buildings.Values)
            {
                if (st.upgrade == null || st.upgrade.Remain > 0) continue;
                Building reached = FinishUpgrade(st);
                if (reached is FactoryBuilding && !pipelines.Contains(reached.type)) pipelines.Add(reached.type);
            }
            foreach (StationState s in stations)
                foreach (RefineryState r in s.refineries) if (r.upgrade != null && r.upgrade.Remain == 0) FinishUpgrade(r);
        }

        public int PlayerLevelNow()
        {
            PlayerLevel l = GameContents.getPlayerLevel(levelSid);
            return l == null ? levelSid : l.level;
        }

        // The exp of a finished level; the level rises while the exp reaches what the level needs.
        public void AddExp(int add)
        {
            exp += add;
            PlayerLevel l;
            while ((l = GameContents.getPlayerLevel(levelSid)) != null && exp >= l.needExp && GameContents.getPlayerLevel((short)(levelSid + 1)) != null)
                levelSid++;
        }

        // The command centre's and the stores' caps, as the client's Player.getMetalCap/getCrystalCap add them.
        public int StoreCap(bool metal)
        {
            int cap = 0;
            foreach (BuildingState st in buildings.Values)
            {
                Building b = Get(SampleFactory.buildingSample, st.sid);
                if (b is CenterBuilding) cap += metal ? ((CenterBuilding)b).metalCap : ((CenterBuilding)b).crystalCap;
                else if (b is StoreBuilding) cap += metal ? ((StoreBuilding)b).metalCap : ((StoreBuilding)b).crystalCap;
            }
            return cap;
        }

        // A home building as reply 1013, 1016, 1017 and 1022 carry it: sid, then Building.bytesRead.
        public void WriteBuilding(ByteBuffer b, byte type)
        {
            BuildingState st = buildings[type];
            b.writeShort(st.sid);
            WriteBuildingEvent(b, type, st.upgrade, st.isBorn);
        }

        // The upgrade flag of a refinery, then RefineBuildingEvent: station uid, type, isBorn, times.
        static void WriteRefineUpgrade(ByteBuffer b, int stationUid, RefineryState r)
        {
            b.writeBool(r.upgrade != null);
            if (r.upgrade == null) return;
            b.writeInt(stationUid);
            b.writeByte_(Get(SampleFactory.buildingSample, r.sid).type);
            b.writeBool(r.isBorn);
            r.upgrade.Write(b);
        }
    }
}
