/*
 * Holds one ability row loaded from XML attributes, with levels linked through nextSid into an
 * upgrade chain looked up in SampleFactory.abilitySample. bytesReadAbility reads a short sid from
 * a server buffer and returns the Ability the factory gives for it. bytesRead reads nothing more,
 * so the buffer advances only by that sid. getCurrentLabel and getCurrentValue check the same
 * factor fields in the same order and stop at the first positive one, so the label and the value
 * describe the same factor; isPercent tells whether that value is shown as a percentage.
 */
using System;
using System.Xml.Serialization;
using TorleVan.Net;
using UnityEngine;


/// <summary>
/// 能力表
/// </summary>
public class Ability : Sample
{
	/// <summary>
	/// Top of the level range: getLevelPercent divides by it and isMax compares against it exactly.
	/// </summary>
	public const int MAX_LEVEL = 20;
	/// <summary>
	/// Values of type that isPercent treats as flat amounts, matched even when the CPU and
	/// ship-population factors are zero.
	/// </summary>
	public enum TYPES
	{
		COLONIZE_CPU = 83,
		COLONIZE_SHIP_POP = 84,
	}
	
	[XmlAttribute("info")]
	public String info;

	[XmlAttribute("icon")]
	public String icon;
	
	[XmlAttribute("type")]
	public int type;
	
	/// <summary>
	/// 能力等级
	/// </summary>
	[XmlAttribute("level")]
	public short level;
	
	/// <summary>
	/// 升级需要进阶等级
	/// </summary>
	[XmlAttribute("needAdvanceLevel")]
	public byte needAdvanceLevel;
	
	/// <summary>
	/// 升级需要战功
	/// </summary>
	[XmlAttribute("levelUpNeedMerit")]
	public int levelUpNeedMerit;
	
	/// <summary>
	/// 下级能力sid(max)
	/// </summary>
	[XmlAttribute("nextSid")]
	public short nextSid;
	
	/// <summary>
	/// 附加武器攻击类型，0为无附加属性能力
	/// </summary>
	[XmlAttribute("weaponAttackType")]
	public int weaponAttackType;
	
	/// <summary>
	/// 生命值瞬间增加等比例量
	/// </summary>
	[XmlAttribute("incrLifeFactor")]
	public float incrLifeFactor;
	
	/// <summary>
	/// 武器攻击间隔等比例增加量（注：如增加15%则为15）
	/// </summary>
	[XmlAttribute("incrAttackSpeedFactor")]
	public float incrAttackSpeedFactor;
	
	/// <summary>
	/// 穿甲等比例增加量（注：如增加15%则为15）
	/// </summary>
	[XmlAttribute("armorBreakFactor")]
	public float armorBreakFactor;
	
	/// <summary>
	/// 增加移动速度等比例量
	/// </summary>
	[XmlAttribute("incrSpeedFactor")]
	public float incrSpeedFactor;
	
	/// <summary>
	/// 增加单次攻击量等比例增加量
	/// </summary>
	[XmlAttribute("incrAttackFactor")]
	public float incrAttackFactor;
	
	/// <summary>
	/// 增加射程等比例量
	/// </summary>
	[XmlAttribute("incrRangeFactor")]
	public float incrRangeFactor;
	
	/// <summary>
	/// 增加护甲等比例增加量
	/// </summary>
	[XmlAttribute("incrArmorFactor")]
	public float incrArmorFactor;
	
	/// <summary>
	/// 增加伤害衰减等比例增加量
	/// </summary>
	[XmlAttribute("incrHitDecayFactor")]
	public float incrHitDecayFactor;
	
	/// <summary>
	/// 降低伤害衰减半径等比例量
	/// </summary>
	[XmlAttribute("incrHitRadiusFactor")]
	public float incrHitRadiusFactor;
	
	/// <summary>
	/// 在修理时，增加生命值
	/// </summary>
	[XmlAttribute("incrRefineLifeFactor")]
	public float incrRefineLifeFactor;
	
	/// <summary>
	/// 要塞类增加CPU
	/// </summary>
	[XmlAttribute("incrFortPop")]
	public float incrFortPop;
	
	/// <summary>
	/// 星舰类增加舰船人口
	/// </summary>
	[XmlAttribute("incrShipPop")]
	public float incrShipPop;

    public Ability()
    {
    }
    /// <summary>
    /// Reads a two-byte sid and resolves it through the factory. When the factory gives no Ability
    /// for that sid, it logs an error and returns null; the two bytes have still been consumed.
    /// </summary>
    public static Ability bytesReadAbility(ByteBuffer data)
    {
        short sid = data.readShort();
        Ability ability = SampleFactory.abilitySample.getInstance(sid) as Ability;
        if (ability != null)
        {
            return ability.bytesRead(data) as Ability;
        }
        Debug.LogError("Ability SID ERRO:"+sid);
        return null;
    }

    /// <summary>
    /// A nextSid of 0 marks the end of the chain. Otherwise the lookup can still give null when no
    /// Ability exists for that sid.
    /// </summary>
    public Ability getNextAbility()
    {
		if(nextSid != 0){
			return SampleFactory.abilitySample.getInstance(nextSid) as Ability;
		}else{
			return null;
		}
    }

    /// <summary>
    /// Example: level 5 gives 5/20 = 0.25. The float cast keeps integer division from truncating it
    /// to 0.
    /// </summary>
    public float getLevelPercent()
    {
        return (float)level/Ability.MAX_LEVEL;
    }
	
    public bool isMax()
    {
        return level == Ability.MAX_LEVEL;
    }

    /// <summary>
    /// 获取当前能力的标题sid
    /// </summary>
    /// <returns></returns>
    public string getCurrentLabel()
    {
        // Order matters here. If several factors are positive, the earliest in this list wins, and
        // getCurrentValue must keep the same order to stay paired with this label. With no
        // positive factor it returns string.Empty.
        if (incrLifeFactor > 0)
        {
            return "AB_HP";
        }
        if (incrAttackSpeedFactor > 0)
        {
            return "AB_ATTACK_SPEED";
        }
        if (armorBreakFactor > 0)
        {
            return "AB_BREAK";
        }
        if (incrSpeedFactor > 0)
        {
            return "AB_SPEED";
        }
        if (incrAttackFactor > 0)
        {
            return "AB_ATTACK";
        }
        if (incrRangeFactor > 0)
        {
            return "AB_RANGE";
        }
        if (incrArmorFactor > 0)
        {
            return "AB_ARMOR";
        }
        if (incrHitDecayFactor > 0)
        {
            return "AB_DECAY";
        }
        if (incrHitRadiusFactor > 0)
        {
            return "AB_DECAY_RANGE";
        }
        if (incrRefineLifeFactor > 0)
        {
            return "AB_REFINE_HP";
        }
        if (incrFortPop > 0)
        {
            return "AB_CPU";
        }
        if (incrShipPop > 0)
        {
            return "AB_SHIP_POP";
        }
       
        return string.Empty;
    }

    /// <summary>
    /// Flat amounts are the CPU and ship-population bonuses, detected either by their positive
    /// factor or by the ability type. Every other ability counts as a percentage, including one
    /// with no positive factor.
    /// </summary>
    public bool isPercent()
    {
		if(incrFortPop > 0 || type == (int)TYPES.COLONIZE_CPU){
			return false;
		}
		if(incrShipPop > 0 || type == (int)TYPES.COLONIZE_SHIP_POP){
			return false;
		}
		
		return true;
    }

    /// <summary>
    /// Example: with incrAttackSpeedFactor 15 and incrRangeFactor 10 both positive, it returns 15,
    /// matching the AB_ATTACK_SPEED label. With nothing positive it returns 0.
    /// </summary>
    public float getCurrentValue()
    {
        if (incrLifeFactor > 0)
        {
            return incrLifeFactor;
        }
        if (incrAttackSpeedFactor > 0)
        {
            return incrAttackSpeedFactor;
        }
        if (armorBreakFactor > 0)
        {
            return armorBreakFactor;
        }
        if (incrSpeedFactor > 0)
        {
            return incrSpeedFactor;
        }
        if (incrAttackFactor > 0)
        {
            return incrAttackFactor;
        }
        if (incrRangeFactor > 0)
        {
            return incrRangeFactor;
        }
        if (incrArmorFactor > 0)
        {
            return incrArmorFactor;
        }
        if (incrHitDecayFactor > 0)
        {
            return incrHitDecayFactor;
        }
        if (incrHitRadiusFactor > 0)
        {
            return incrHitRadiusFactor;
        }
        if (incrRefineLifeFactor > 0)
        {
            return incrRefineLifeFactor;
        }
        if (incrFortPop > 0)
        {
            return incrFortPop;
        }
        if (incrShipPop > 0)
        {
            return incrShipPop;
        }
        return 0;
    }

    /// <summary>
    /// Reads nothing, so the sid read by bytesReadAbility is the whole wire form of an ability.
    /// Everything else comes from the XML definition.
    /// </summary>
    public override Sample bytesRead(ByteBuffer data)
    {
        return this;
    }
    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
    }
}
