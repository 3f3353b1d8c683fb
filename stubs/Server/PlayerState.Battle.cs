// Stand-in for the game's servers: battle state. A defence (a station with its turrets and the ships of
// its defence layout, as a battle meets it), the battle a player is fighting, the battle reports with
// their replays, the star scores of the PvE map, and the world's PvE levels (a defence per field star;
// the GM tool saves one). The writers put fleets in the layouts Fleet.defendBytesRead /
// attackBytesRead read.
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

namespace Server
{
    // What an attacker meets: a station, its refineries and turrets, the ships of its defence layout
    // (StationState.defenders) and what can be won.
    public class Defence
    {
        public string userId = "", name = "", corps = "";
        public short level = 1, rankSid = 71, stationSid = 811, skinSid = 821;
        public int metal, crystal;
        public List<RefineryState> refineries = new List<RefineryState>();
        public Dictionary<byte, ShipState> ships = new Dictionary<byte, ShipState>();
        public Dictionary<byte, Item> turrets = new Dictionary<byte, Item>();
        public List<Defender> guards = new List<Defender>();

        // Fleet.defendBytesRead: the defender, the guards' ship types, the station's fight data.
        public void Write(ByteBuffer b)
        {
            b.writeUTF(userId); b.writeUTF(name); b.writeShort(level); b.writeShort(rankSid);
            b.writeInt(crystal); b.writeInt(metal);
            List<ShipState> used = new List<ShipState>();
            foreach (Defender g in guards) if (ships.ContainsKey(g.type) && !used.Contains(ships[g.type])) used.Add(ships[g.type]);
            b.writeByte_((byte)used.Count);
            foreach (ShipState s in used) Fight.WriteShip(b, s.sid, s.advanceLevel, s.count);
            ColonizeStation cs = (ColonizeStation)SampleFactory.colonizeStation.get(stationSid);
            b.writeShort(stationSid);
            b.writeByte_(0); b.writeFloat(cs.life); b.writeByte_(cs.armorType);
            foreach (float a in Fight.Armor(cs.armorValue)) b.writeFloat(a);
            b.writeByte_((byte)refineries.Count);
            foreach (RefineryState r in refineries)
            {
                Building rb = (Building)SampleFactory.buildingSample.get(r.sid);
                b.writeShort(r.sid); b.writeFloat(rb.life); b.writeByte_(rb.armorType);
                foreach (float a in Fight.Armor(rb.armorValue)) b.writeFloat(a);
                b.writeFloat(r.position.x); b.writeFloat(r.position.y); b.writeFloat(r.position.z);
                b.writeByte_((byte)r.ships.Count);
                foreach (Item d in r.ships) { b.writeShort(d.sid); b.writeShort(((RefineShip)SampleFactory.refineShipSample.get(d.sid)).repairValue); }
            }
            b.writeByte_((byte)turrets.Count);
            foreach (KeyValuePair<byte, Item> t in turrets)
            {
                b.writeShort(t.Value.sid); b.writeInt(t.Value.uid); b.writeByte_(t.Key); b.writeByte_(0);
                Fight.WriteStats(b, (Ship)SampleFactory.fortSample.get(t.Value.sid), 0, 1);
            }
            b.writeShort((short)guards.Count);
            foreach (Defender g in guards)
            {
                b.writeInt(g.uid); b.writeFloat(g.position.x); b.writeFloat(g.position.y); b.writeFloat(g.position.z); b.writeByte_(g.type);
            }
            b.writeShort(skinSid);
            b.writeUTF(corps);
        }
    }

    // The battle under way: who is met, what was sent and lost; the fleets as the client got them
    // (for the replay).
    public class Fight
    {
        public DynGalaxy_View.BattleMode mode;
        public int seed;
        public Defence defence;
        public PlayerState defender;
        public short star;
        public int revengeOf;
        public bool started, flagshipIn, flagshipLost, stationLost;
        public int ships, lost;
        public List<int> guardsLost = new List<int>();
        public List<byte> turretsLost = new List<byte>();
        public List<byte> refineriesLost = new List<byte>();
        public Dictionary<byte, int> shipsLost = new Dictionary<byte, int>();
        public byte[] defenceBytes, attackBytes;
        public short winHonor = 20, loseHonor = -10, merit = 10;

        public static float[] Armor(string value)
        {
            float[] a = new float[3];
            string[] s = (value ?? "").Split(',');
            for (int i = 0; i < a.Length && i < s.Length; i++) float.TryParse(s[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out a[i]);
            return a;
        }

        // A ship's sid then Ship.fightBytesRead: its table stats and weapons.
        public static void WriteShip(ByteBuffer b, short sid, byte advanceLevel, short count)
        {
            b.writeShort(sid);
            WriteStats(b, (Ship)SampleFactory.shipSample.get(sid), advanceLevel, count);
        }

        public static void WriteStats(ByteBuffer b, Ship s, byte advanceLevel, short count)
        {
            b.writeByte_(advanceLevel); b.writeShort(count);
            b.writeFloat(s.life); b.writeFloat(s.weaponCD); b.writeFloat(s.energy); b.writeFloat(s.mpReload); b.writeByte_(s.armorType);
            foreach (float a in Armor(s.armorValue)) b.writeFloat(a);
            b.writeFloat(s.lockSpeed); b.writeFloat(s.range); b.writeFloat(s.rangeMin); b.writeFloat(s.alert); b.writeFloat(s.speed);
            b.writeByte_((byte)s.weapons.Count);
            foreach (Weapon w in s.weapons)
            {
                b.writeShort(w.sid); b.writeByte_((byte)w.attackType); b.writeFloat(w.atk); b.writeFloat(w.mpCost); b.writeFloat(w.attackcd);
                b.writeByte_((byte)w.shutCount); b.writeFloat(w.shutCD); b.writeFloat(w.lifeTime); b.writeFloat(w.hitCD); b.writeFloat(w.speed);
                b.writeFloat(w.lockSpeed); b.writeBool(w.isTrack); b.writeBool(w.isRandom); b.writeFloat(w.hitRadius); b.writeFloat(w.hitDecay);
                b.writeFloat(w.armorBreakFactor);
            }
            b.writeBool(false);
        }
    }

    // A battle as both sides keep it in their report lists; the record is the attacker's upload.
    public class BattleLog
    {
        public int uid, seed;
        public DateTime time = DateTime.UtcNow;
        public string attacker, defender, attackerName, defenderName;
        public bool attackerWon, revenged;
        public byte stars;
        public short score;
        public int metal, crystal;
        public byte[] defenceBytes, attackBytes, record;
        public Dictionary<short, int> shipsLost = new Dictionary<short, int>();

        // BattleReport.bytesReadShowReport, as the player of that user id sees it.
        public void WriteShow(ByteBuffer b, string userId)
        {
            bool attack = userId == attacker;
            b.writeInt(uid); b.writeBool(attack); b.writeBool(!attack && attackerWon && !revenged && attacker != ""); b.writeBool(record != null);
            b.writeInt((int)(DateTime.UtcNow - time).TotalSeconds);
            b.writeUTF(attackerName); b.writeUTF(defenderName); b.writeBool(attackerWon); b.writeByte_(stars);
            WriteAward(b, attack ? metal : -metal, attack ? crystal : -crystal);
            b.writeShort(attack ? score : (short)0);
            WriteShips(b);
        }

        public static void WriteAward(ByteBuffer b, int metal, int crystal)
        {
            b.writeInt(Award.A_METAL | Award.A_CRYSTAL); b.writeInt(metal); b.writeInt(crystal);
        }

        public void WriteShips(ByteBuffer b)
        {
            b.writeByte_((byte)shipsLost.Count);
            foreach (KeyValuePair<short, int> s in shipsLost) { b.writeShort(s.Key); b.writeByte_((byte)s.Value); }
        }
    }

    public partial class PlayerState
    {
        public Fight fight;
        public List<BattleLog> reports = new List<BattleLog>();
        public bool newReport, warGameDone;
        public Dictionary<short, byte> starScores = new Dictionary<short, byte>();

        public StationState Home()
        {
            StationState s = stations.Find(x => x.state == ColonizeStation.State.DEFEND_HOME);
            return s ?? (stations.Count > 0 ? stations[0] : null);
        }

        // This player's home as an attacker meets it; a tenth of its metal and crystal can be won.
        public Defence Defence(World world)
        {
            StationState home = Home();
            Defence d = new Defence { userId = userId, name = roleName, corps = corpsId, level = levelSid, rankSid = honorSid, metal = metal / 10, crystal = crystal / 10 };
            if (home != null) { d.stationSid = home.sid; d.skinSid = home.skinSid; d.refineries = home.refineries; d.turrets = home.turrets; d.guards = home.defenders; }
            d.ships = ships;
            return d;
        }

        public byte StarScore(short sid)
        {
            byte score;
            return starScores.TryGetValue(sid, out score) ? score : (byte)0;
        }

        // Part 28 of the player record: the reports, newest first, and whether any is unread.
        public void WriteReports(ByteBuffer b)
        {
            b.writeByte_((byte)reports.Count);
            foreach (BattleLog r in reports) r.WriteShow(b, userId);
            b.writeBool(newReport);
        }

        // The player's battle fleet as Fleet.attackBytesRead reads it: ships, flagship, formations.
        public void WriteAttack(ByteBuffer b)
        {
            b.writeUTF(userId); b.writeUTF(roleName); b.writeShort(levelSid);
            b.writeByte_((byte)ships.Count);
            foreach (ShipState s in ships.Values) Fight.WriteShip(b, s.sid, s.advanceLevel, s.count);
            short flag;
            if (flagShips.TryGetValue(useFlagShipType, out flag)) Fight.WriteShip(b, flag, 0, 1);
            else b.writeShort(0);
            WriteFleets(b);
        }

        public int FleetShips()
        {
            int n = 0;
            foreach (Formation f in fleets) n += f.getUnitCount();
            return n;
        }
    }

    public partial class World
    {
        public readonly Dictionary<int, BattleLog> battles = new Dictionary<int, BattleLog>();
        public readonly Dictionary<short, Defence> levels = new Dictionary<short, Defence>();

        // The PvE level of a field star: the one the GM tool saved, else the star's outpost, a
        // station guarded by an assault ship a level, holding the star's rewards.
        public Defence Level(short sid)
        {
            Defence d;
            if (levels.TryGetValue(sid, out d)) return d;
            FieldStar star = SampleFactory.fieldStarSample.get(sid) as FieldStar;
            if (star == null) return null;
            d = new Defence { name = star.name, level = (short)star.level, metal = star.metalReward, crystal = star.crystalReward };
            d.ships[3] = new ShipState { sid = 301, count = (short)star.level };
            for (int i = 0; i < star.level; i++)
                d.guards.Add(new Defender { uid = NextUid(), type = 3, position = new Vector3(14 * Mathf.Cos(i * 1.3f), 0, 14 * Mathf.Sin(i * 1.3f)) });
            return d;
        }
    }
}
