/*
 * Holds one weapon's combat parameters. They come either from XML attributes in config, or from a
 * fight message read by fightBytesRead, whose field order is fixed. bytesWrite and bytesRead carry
 * only the level, on top of what the base Sample writes.
 */
using UnityEngine;
using System.Xml.Serialization;
using TorleVan.Net;
using TorleVan.Utils;

public class Weapon:Sample
{
	/// <summary>
	/// These are the values of attackType: getWeaponIcon maps them to icon names, and
	/// fightBytesRead checks for LASER.
	/// </summary>
	public const int CANNON = 1;
	public const int LASER = 2;
	public const int MISSILE = 3;

	[XmlAttribute("attackType")]public int attackType;//weapon_type
	[XmlAttribute("effectSid")]public short effectSid;//effect_sid
	[XmlAttribute("ammoType")]public string ammoType;
	[XmlAttribute("fireEffect")]public string fireEffect;
	[XmlAttribute("fireSound")]public string fireSound;
	[XmlAttribute("HitSound")]public string HitSound;
	[XmlAttribute("shutCD")]public float shutCD;
	[XmlAttribute("buffSid")]public short buffSid;

	[XmlAttribute("lifeTime")]public float lifeTime;
	[XmlAttribute("hitCD")]public float hitCD;
	[XmlAttribute("speed")]public float speed;
	[XmlAttribute("lockSpeed")]public float lockSpeed;
	[XmlAttribute("isTrack")]public bool isTrack;
	[XmlAttribute("isRandom")]public bool isRandom;
    /**  attackCD  **/
	[XmlAttribute("attackCD")]public float attackcd;
	[XmlAttribute("mpCost")]public float mpCost;
	[XmlAttribute("hitEffect")]public string hitEffect;
	[XmlAttribute("atk")]public float atk;
	[XmlAttribute("hitRadius")]public float hitRadius;
	[XmlAttribute("hitDecay")]public float hitDecay;
	[XmlAttribute("armorBreakFactor")]public float armorBreakFactor;

	/// <summary>
	/// These defaults apply when the XML leaves the attribute out; fightBytesRead overwrites
	/// shutCount but never intercept or randomRadius.
	/// </summary>
	[XmlAttribute("shutCount")]public int shutCount = 1;
	[XmlAttribute("intercept")]public bool intercept = true;
	[XmlAttribute("randomRadius")]public float randomRadius = 4;
    public short level; 
	public Weapon ()
	{
	}
	
	/// <summary>
	/// Any unknown type falls back to the cannon icon, so an attackType of 0 or 7 still gives a
	/// usable name.
	/// </summary>
	public string getWeaponIcon()
	{
		switch (attackType) {
		case CANNON:
			return "Icon_Attack_Cannon";
		case LASER:
			return "Icon_Attack_Laser";
		case MISSILE:
			return "Icon_Attack_Missile";
		default:
			return "Icon_Attack_Cannon";
		}
	}
	/// <summary>
	/// Fields are read in the exact order the sender writes them, so reordering or dropping one
	/// read shifts every later value. Returns this so the call can be chained.
	/// </summary>
	public Weapon fightBytesRead(ByteBuffer data)
	{
		attackType = data.readByte_ ();
		atk = data.readFloat ();
		mpCost = data.readFloat ();
		attackcd = data.readFloat ();
		shutCount = data.readByte_ ();
		shutCD = data.readFloat ();
		lifeTime = data.readFloat ();
		// This runs only after lifeTime has been read, so the laser cooldown also covers the time
		// the beam is alive.
		if (attackType == LASER) {
			attackcd += lifeTime;
		}
		hitCD = data.readFloat ();
		speed = data.readFloat ();
		lockSpeed = data.readFloat ();
		isTrack = data.readBool ();
		isRandom = data.readBool ();
		hitRadius = data.readFloat ();
		hitDecay = data.readFloat ();
		armorBreakFactor = data.readFloat ();
		return this;
	}
    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
        data.writeShort(level);
    }
    /// <summary>
    /// Reads only level, mirroring the short that bytesWrite appends, and returns this.
    /// </summary>
    public override Sample bytesRead(ByteBuffer data)
    {
        level = data.readShort();
        return this;
    }
}
