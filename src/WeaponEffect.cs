/*
 * Describes one status effect and works out the extra damage it adds on a hit. Each getDamage
 * overload adds up four parts: a flat per-tick amount, a share of the target's current life, a
 * bonus once the target's life ratio falls to a threshold, and one bonus that depends on the
 * target. That last bonus is blast for turrets, decollate for colonize stations and siege for
 * buildings. effectObj and endTime are runtime state kept out of XML; checkOver compares endTime
 * with the fixed-step clock.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class WeaponEffect:Sample
{
	
	[XmlAttribute("type")]public int type;
	[XmlAttribute("icon")]public string icon = string.Empty;
	[XmlAttribute("info")]public string info = string.Empty;
	[XmlAttribute("activeTime")]public short activeTime;
	[XmlAttribute("dmgPerSec")]public short dmgPerSec;
	[XmlAttribute("dmgPerent")]public float dmgPerent;
	[XmlAttribute("lifePerentLimit")]public float lifePerentLimit;
	[XmlAttribute("incrPerent")]public float incrPerent;
	[XmlAttribute("blastPerent")]public float blastPerent;
	[XmlAttribute("siegePerent")]public float siegePerent;
	[XmlAttribute("decollatePerent")]public float decollatePerent;


    [XmlIgnore]public GameObject effectObj;
    [XmlIgnore]public float endTime;
	
	/// <summary>
	/// The values are powers of two, so they can be combined as bit flags.
	/// </summary>
	public enum EffectType : short{
		SHACKLE = 1,
		BURN = 2,
		DRAG = 4,
		HIDE = 8,
		BLOOD = 16,
		MELT = 32,
		BLAST = 64,//爆点，雷达只对爆点可见
		SIEGE = 128,//攻城减免，炮台扣血
        DECOLLATE = 256,//卸甲
	};
	
	/// <summary>
	/// endTime must hold an absolute fixedTime value, not a duration.
	/// </summary>
	public bool checkOver(){
		return Time.fixedTime > endTime;
	}
	
	/// <summary>
	/// Example: dmgPerSec 10 and dmgPerent 0.02 against a ship with 500 current life give 10 + 10 =
	/// 20, before the threshold and turret bonuses. A lifePerentLimit of 0 turns the low-life bonus
	/// off.
	/// </summary>
	public float getDamage (Ship ship,float dmg){
		float result = 0f;
		if (dmgPerSec > 0) {
			result += dmgPerSec;
		}

		if(dmgPerent > 0){
			result += ship.currentLife * dmgPerent;
		}

		// With lifePerentLimit 0.3, a ship at 250 of 1000 life has a ratio of 0.25, so it gets dmg
		// * incrPerent added.
		if(lifePerentLimit != 0f && ship.CurrentLife / ship.life <= lifePerentLimit){
			result += (dmg * incrPerent);
		}
		
		if(ship.kind == Ship.KIND_TURRET && blastPerent > 0f){
			result += (dmg * blastPerent);
		}
		return result;
	}

	public float getDamage (ColonizeStation colonizeShip,float dmg){
		float result = 0f;
		if (dmgPerSec > 0) {
			result += dmgPerSec;
		}
		
		if(dmgPerent > 0){
			result += colonizeShip.currentLife * dmgPerent;
		}
		
		if(lifePerentLimit != 0f && colonizeShip.currentLife / colonizeShip.life <= lifePerentLimit){
			result += (dmg * incrPerent);
		}
		if(decollatePerent > 0f){
			result += (dmg * decollatePerent);
		}
		
		return result;
	}
	public float getDamage (Building bld,float dmg){
		float result = 0f;
		if (dmgPerSec > 0) {
			result += dmgPerSec;
		}
		
		if(dmgPerent > 0){
			result += bld.currentLife * dmgPerent;
		}
		
		if(lifePerentLimit != 0f && bld.currentLife / bld.life <= lifePerentLimit){
			result += (dmg * incrPerent);
		}
		
		if(siegePerent > 0f){
			result += (dmg * siegePerent);
		}
		return result;
	}
	
	/// <summary>
	/// For shackle effects this picks a size variant by target volume: 1 or less gives "_s", above
	/// 1 and below 2 gives "_m", and 2 or more gives "_l". Every other effect returns the inherited
	/// path unchanged.
	/// </summary>
	public string getEffectPath (float volume)
	{
		if(path.Contains("shackle")){
			if(volume <= 1){
				return path + "_s";
			}else if (volume > 1 && volume < 2){
				return path + "_m";
			}else if (volume >= 2){
				return path + "_l";
			}
		}
		return path;
	}
	
}
