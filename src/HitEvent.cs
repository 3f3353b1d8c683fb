/*
 * Holds one hit: where it landed, the damage amount and type, effectSid and armor-break factor,
 * all set by the constructor.
 */
using UnityEngine;


public class HitEvent
{
	public float damageData;
	public Vector3 hitPostion;
	public int dmgType;
	public short effectSid;
	public float armorBreakFactor;

	public HitEvent(Vector3 hitPos , float dmg,float armorBreakFactor , int type,short effectSid)
	{
		this.hitPostion = hitPos;
		this.damageData = dmg;
		this.armorBreakFactor = armorBreakFactor;
		this.dmgType = type;
		this.effectSid = effectSid;
	}

}
