// Stand-in for the game's servers: the player's corps (its id is part 4 of the player record, then the
// whole corps as Corps.bytesRead reads it), and the SLG energy coming back one point a period.
using System;
using TorleVan.Net;

namespace Server
{
    public partial class PlayerState
    {
        public const int SlgEnergyPeriod = 600;
        CorpsState myCorps;
        DateTime slgEnergyAt = DateTime.UtcNow;
        // The corps planet watched on the SLG map; the station attacked and that battle.
        public string slgWatching = "";
        public MemberState slgTarget;
        public Fight slgFight;
        // The season's award not claimed yet.
        public int slgAward;

        public CorpsState corps
        {
            get { return myCorps; }
            set { myCorps = value; corpsId = value == null ? "" : value.uid; }
        }

        public void WriteCorps(ByteBuffer b)
        {
            b.writeUTF(corpsId);
            if (myCorps != null) myCorps.Write(b);
        }

        // The SLG energy now, and the countdown to its next point (none when full).
        public Countdown SlgEnergy()
        {
            if (slgEnergy >= slgEnergyCap) slgEnergyAt = DateTime.UtcNow;
            while (slgEnergy < slgEnergyCap && (DateTime.UtcNow - slgEnergyAt).TotalSeconds >= SlgEnergyPeriod)
            {
                slgEnergy++;
                slgEnergyAt = slgEnergyAt.AddSeconds(SlgEnergyPeriod);
            }
            return new Countdown(slgEnergy >= slgEnergyCap ? 0 : SlgEnergyPeriod - (int)(DateTime.UtcNow - slgEnergyAt).TotalSeconds, SlgEnergyPeriod);
        }
    }
}
