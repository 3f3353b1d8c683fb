/*
 * A fort is a Ship with a unique id and an index, read in two wire formats: a fight form that
 * continues into Ship's fight reader, and a full form that merges abilities. Its build time
 * shrinks when the player's corps has tech 3.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class Fort : Ship
{
    [XmlIgnore]
    public int uid;

    [XmlIgnore]
    public byte index;

    [XmlAttribute("nextLevelSid")]
    public short nextLevelSid;

    public Fort() : base()
    {

    }

    public int T_BuildTime
    {
        get
        {
            if (Player.player != null && Player.player.corps != null && 
                Player.player.corps.techMap.ContainsKey(3))
            {
                // For example, buildTime 100 with increasePer 0.2 gives (int)(100 * 0.8) = 80; the
                // cast truncates.
                return (int)(buildTime * (1f - Player.player.corps.techMap[3].increasePer));
            }

            return buildTime;
        }
    }

    public Ship fightBytesRead(ByteBuffer data)
    {
        this.uid = data.readInt();
        this.index = data.readByte_();
        this.advanceLevel = data.readByte_();
        base.fightBytesRead(data);
        return this;
    }

    public override Sample bytesRead(ByteBuffer data)
    {
        this.uid = data.readInt();
        this.index = data.readByte_();
        this.AdvanceLevel = data.readByte_();

        // A count byte comes first, then that many abilities. An ability whose type is already
        // present replaces the old one instead of throwing on a duplicate key.
        byte len = data.readByte_();
        for (byte i = 0; i < len; i++)
        {
            Ability ability = Ability.bytesReadAbility(data);
            if (this.abilitys.ContainsKey(ability.type))
            {
                this.abilitys[ability.type] = ability;
            }
            else
            {
                this.abilitys.Add(ability.type, ability);
            }
        }
        return this;
    }

    public override void bytesWrite(ByteBuffer data)
    {
        // Writes only the type, uid and index; the base Ship fields are not written.
        data.writeShort(this.type);
        data.writeInt(this.uid);
        data.writeByte_(this.index);
    }

}
