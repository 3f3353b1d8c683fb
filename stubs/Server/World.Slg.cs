// Stand-in for the game's servers: the corps (members, applicants, techs, look) and the SLG map they
// sit on (a grid of corps sectors, alliances under a master corps, star strings and attacks, tags, the
// SLG chat and system messages). A few corps of commanders already on the server are made the first
// time the corps are asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public class MemberState
    {
        public PlayerState player;
        public short position = 3;
        public int contribute, atk, def, hp = 1000, hpMax = 1000;
        public string lockedBy = "";
    }

    // A tag a leader or deputy put on a corps (state 1: attack it).
    public class TagState
    {
        public byte state = 1;
        public short position;
        public string member;
        public DateTime at = DateTime.UtcNow;
    }

    // A line of the SLG chat or of a corps' system messages.
    public class SlgLine
    {
        public string userId = "", roleName = "", text, lang;
        public CorpsState corps;
        public int channel;
        public DateTime at = DateTime.UtcNow;
    }

    public class CorpsState
    {
        public string uid, name, info = "", notice = "";
        public short sid = 1, levelLimit = 1, honorLimit;
        public byte icon, location = 1, condition;
        public int color = -1, exp, honor, stars;
        public Dictionary<byte, short> techs = new Dictionary<byte, short>();
        public Dictionary<short, int> techExp = new Dictionary<short, int>();
        public List<MemberState> members = new List<MemberState>();
        public List<MemberState> applies = new List<MemberState>();
        // The SLG map: cell, slot of the base in it, base sample, nebula; the alliance (its master corps,
        // at first itself, and the corps its line goes to); the target of its star string and when that
        // string is built; the corps it asked into its alliance; its tags on other corps; its system
        // messages.
        public short x, y, baseSid = 1;
        public byte z = 4;
        public string nebula = "01230", master = "", parent = "", target = "";
        public Countdown stringBuild;
        public List<string> invites = new List<string>();
        public Dictionary<string, TagState> tags = new Dictionary<string, TagState>();
        public List<SlgLine> system = new List<SlgLine>();

        public MemberState Member(PlayerState p) { return members.Find(m => m.player == p); }
        public MemberState Leader { get { return members.Find(m => m.position == 1); } }
        public Corps Sample { get { return (Corps)SampleFactory.corpsSample.get(sid); } }

        // What a member's title allows (CorpsPosition limits: -1 all, 1 members, 2 notice, 4 info).
        public bool Can(PlayerState p, int flag)
        {
            MemberState m = Member(p);
            CorpsPosition pos = m == null ? null : (CorpsPosition)SampleFactory.corpsPositionSample.get(m.position);
            return pos != null && (pos.limits == -1 || (pos.limits & flag) == flag);
        }

        // Corps.showBytesRead (1027), after the sid.
        public void WriteShort(ByteBuffer b)
        {
            b.writeShort(sid); b.writeUTF(uid); b.writeByte_(icon); b.writeInt(color); b.writeUTF(name); b.writeUTF(info);
            b.writeByte_(location); b.writeByte_(condition); b.writeShort(levelLimit); b.writeShort(honorLimit);
            b.writeShort((short)members.Count);
        }

        // Corps.bytesRead, after the sid: profile, leader, techs (sid, exp), members, applicants.
        public void Write(ByteBuffer b)
        {
            MemberState leader = Leader;
            b.writeShort(sid); b.writeUTF(uid); b.writeByte_(icon); b.writeInt(color);
            b.writeInt(exp); b.writeInt(honor); b.writeInt(stars); b.writeUTF(name); b.writeUTF(info);
            b.writeByte_(location); b.writeByte_(condition); b.writeShort(levelLimit); b.writeShort(honorLimit);
            b.writeUTF(notice); b.writeUTF(leader == null ? "" : leader.player.userId); b.writeUTF(leader == null ? "" : leader.player.roleName);
            b.writeByte_((byte)techs.Count);
            foreach (short t in techs.Values) { b.writeShort(t); b.writeInt(techExp[t]); }
            foreach (List<MemberState> list in new[] { members, applies })
            {
                b.writeShort((short)list.Count);
                foreach (MemberState m in list)
                {
                    PlayerState p = m.player;
                    b.writeUTF(p.userId); b.writeUTF(p.roleName); b.writeShort(list == members ? m.position : (short)0);
                    b.writeShort(p.levelSid); b.writeInt(m.contribute); b.writeShort(p.honorSid);
                    b.writeInt((int)(DateTime.UtcNow - p.lastLogin).TotalSeconds);
                }
            }
        }
    }

    public partial class World
    {
        // What the viewer's corps sees of c: its own sector, its alliance, the cells next to it, its target.
        public bool Visible(CorpsState viewer, CorpsState c)
        {
            return c == viewer || (viewer.master != "" && c.master == viewer.master) || viewer.target == c.uid
                || (Math.Abs(c.x - viewer.x) <= 1 && Math.Abs(c.y - viewer.y) <= 1);
        }

        // MapUnit.bytesReadMapUnit: level, points, base, nebula, ids and names, badge, cell, slot, fog.
        public void WriteUnit(ByteBuffer b, CorpsState c, CorpsState viewer)
        {
            CorpsState master = CorpsOf(c.master);
            b.writeByte_((byte)c.Sample.level); b.writeFloat(c.honor); b.writeShort(c.baseSid); b.writeUTF(c.nebula);
            b.writeUTF(c.uid); b.writeUTF(c.name); b.writeUTF(c.master); b.writeUTF(c.parent); b.writeUTF(master == null ? "" : master.name);
            b.writeByte_(c.icon); b.writeInt(c.color); b.writeShort(c.x); b.writeShort(c.y); b.writeByte_(c.z);
            b.writeBool(Visible(viewer, c));
        }

        // The SLG map's size in cells.
        public const short MapX = 3, MapY = 3;
        Dictionary<string, CorpsState> corps;
        int corpsMade;
        public readonly List<SlgLine> slgChat = new List<SlgLine>();

        public Dictionary<string, CorpsState> Corps
        {
            get
            {
                if (corps == null) SeedCorps();
                return corps;
            }
        }

        public CorpsState CorpsOf(string uid)
        {
            CorpsState c;
            return uid != null && Corps.TryGetValue(uid, out c) ? c : null;
        }

        public bool CorpsNameTaken(string name, CorpsState self)
        {
            return Corps.Values.Any(c => c != self && string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase));
        }

        // A new corps led by p: every first-level corps tech, a free cell of the map.
        public CorpsState NewCorps(PlayerState p, string name)
        {
            if (corps == null) SeedCorps();
            CorpsState c = new CorpsState { uid = "corps" + ++corpsMade, name = name };
            c.master = c.uid;
            foreach (CorpsTech t in SampleFactory.corpsTechSample)
                if (t.level == 1) { c.techs[t.type] = t.sid; c.techExp[t.sid] = 0; }
            for (short i = 0; i < MapX * MapY; i++)
                if (!Corps.Values.Any(o => o.x * MapY + o.y == i)) { c.x = (short)(i / MapY); c.y = (short)(i % MapY); break; }
            Corps[c.uid] = c;
            Join(c, p, 1);
            return c;
        }

        public void Join(CorpsState c, PlayerState p, short position)
        {
            c.applies.RemoveAll(m => m.player == p);
            c.members.Add(new MemberState { player = p, position = position });
            p.corps = c;
        }

        PlayerState Npc(string name)
        {
            PlayerState p = players.Values.FirstOrDefault(x => x.roleName == name) ?? Player("npc-" + (players.Count + 1));
            p.roleName = name;
            p.lastLogin = DateTime.UtcNow.AddHours(-players.Count);
            return p;
        }

        // Iron Star (open to all) and Blue Halo (asks to apply, Altair waiting), master of an alliance
        // with Solar Wind.
        void SeedCorps()
        {
            corps = new Dictionary<string, CorpsState>();
            CorpsState iron = NewCorps(Npc(config.commanders.Length > 0 ? config.commanders[0] : "Nova"), "Iron Star");
            Join(iron, Npc("Lyra"), 3);
            iron.color = unchecked((int)0xFF6040FF);
            CorpsState halo = NewCorps(Npc("Rigel"), "Blue Halo");
            Join(halo, Npc("Deneb"), 2);
            halo.condition = 1; halo.icon = 3; halo.color = unchecked((int)0x40A0FFFF); halo.baseSid = 2; halo.nebula = "32101";
            halo.applies.Add(new MemberState { player = Npc("Altair") });
            CorpsState wind = NewCorps(Npc("Mira"), "Solar Wind");
            wind.icon = 6; wind.color = unchecked((int)0xFFE040FF);
            wind.master = halo.uid;
            wind.parent = halo.uid;
            foreach (CorpsState c in corps.Values) c.stars = c.members.Count;
        }
    }
}
