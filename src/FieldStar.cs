/*
 * A map star that joins static XML data with per-player state read from the network. Prerequisite
 * stars arrive as comma-separated sids in preFieldStars; initPrevStars parses them into PrevStars,
 * which canAttack checks against the player's stars. Clone re-parses the prerequisites and clears
 * the refresh event, so copies do not share it with the source.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;
using TorleVan.Utils;

public class FieldStar : Sample
{

    [XmlAttribute("chapter")]
    public int chapterId;
    
    [XmlAttribute("scene")]
    public int index;
    
    [XmlAttribute("level")]
    public int level;
    
    [XmlAttribute("info")]
    public string info;

    [XmlAttribute("metalReward")]
    public int metalReward;
    
    [XmlAttribute("crystalReward")]
    public int crystalReward;

    [XmlAttribute("preFieldStars")]
    public string preFieldStars;

    [XmlAttribute("proMetal")]
    public int proMetal;

    [XmlAttribute("proCrystal")]
    public int proCrystal;


    [XmlIgnore]
    public bool reoccupy;
    
    [XmlIgnore]
    public short[] PrevStars;
    
    [XmlIgnore]
    public StarRefreshTimeEvent refreshEvent;

    public byte score;
    
    public FieldStar()
        : base()
    {

    }

    /// <summary>
    /// A null or empty string leaves PrevStars unchanged, and a null PrevStars means no
    /// prerequisites. For example, "3,7" gives {3, 7}, and a non-numeric entry makes short.Parse
    /// throw.
    /// </summary>
    public void initPrevStars()
    {
        if (!string.IsNullOrEmpty(this.preFieldStars))
        {

            string[] array = preFieldStars.Split(',');
            PrevStars = new short[array.Length];

            for (int i = 0; i < PrevStars.Length; i++)
            {
                PrevStars[i] = short.Parse(array[i]);
            }
        }
    }

    public override object Clone()
    {
        FieldStar temp = (FieldStar)base.Clone();
        temp.initPrevStars();
        temp.refreshEvent = null;
        return temp;
    }

    /// <summary>
    /// 是否能进攻
    /// </summary>
    /// <returns></returns>
    public bool canAttack()
    {
        if (Player.player == null || Player.player.fieldStars == null)
			return false;
			
        if (PrevStars == null)
        {
            return true;
        }
        // One qualifying prerequisite is enough. With prerequisites {3, 7}, the star can be
        // attacked when star 3 is held and not flagged reoccupy, even if 7 is absent.
        for (int i = 0; i < PrevStars.Length; i++)
        {
            if (Player.player.fieldStars.ContainsKey(PrevStars[i]) && 
				!Player.player.fieldStars[PrevStars[i]].reoccupy)
            {
                return true;
            }
        }
        return false;
    }

    public override Sample bytesRead(ByteBuffer data)
    {
        this.reoccupy = data.readBool();
        this.score = data.readByte_();
        this.metalReward = data.readInt();
        this.crystalReward = data.readInt();

        // A flag tells whether a refresh event follows. When it is false, the existing
        // refreshEvent is kept.
        if (data.readBool())
        {
            this.refreshEvent = new StarRefreshTimeEvent();
            refreshEvent.bytesRead(data);
        }

        return this;
    }

    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
        // Writes the base fields and then the score; the rewards and flags read by bytesRead are
        // not written.
        data.writeByte_(this.score);
    }
}
