/*
 * Combat ship definition loaded from XML, then filled in from server buffers and used live in
 * battle. init turns the text fields for armour, abilities and weapons into arrays, a dictionary
 * and weapon objects, which the View properties, icon lookups and Clone rely on. bytesRead applies
 * per-player advance level, count and ability upgrades, while fightBytesRead overwrites combat
 * stats for a fight. In battle, CurrentLife and CurrentEnergy clamp their values and raise change
 * and death callbacks, and buffState holds status flags as bits.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class Ship : Sample, IComparable<Ship>
{
    [XmlAttribute("tips")]
    public string tips;

    [XmlAttribute("type")]
    public byte type;

    [XmlAttribute("techType")]
    public byte techType;

    [XmlAttribute("level")]
    public int level;

    [XmlAttribute("needTechBuildingLevel")]
    public int needTechBuildingLevel;

    /// <summary>
    /// The readers write this field directly. Assign through AdvanceLevel to notify
    /// shipAdvanceUpEvent.
    /// </summary>
    [XmlIgnore]
    public byte advanceLevel;


    /// <summary>
    /// Colon-separated ability sids, for example "12:15", parsed by initAbilities.
    /// </summary>
    [XmlAttribute("abilities")]
    public string abilities;

    [XmlAttribute("life")]
    public float life;

    [XmlAttribute("energy")]
    public float energy = 100;

    [XmlAttribute("mpReload")]
    public float mpReload = 2;


    [XmlAttribute("armorType")]
    public byte armorType;

    [XmlIgnore]
    public byte atkType;

    /// <summary>
    /// Comma-separated floats, at most three, parsed into armorArgs by initArmor.
    /// </summary>
    [XmlAttribute("armorValue")]
    public string armorValue;

    [XmlIgnore]
    public float[] armorArgs;

    [XmlAttribute("kind")]
    public int kind;

    /// <summary>
    /// Public backing field. Writing it directly skips the clamp and the hp and death callbacks.
    /// </summary>
    [XmlIgnore]
    public float currentLife;

    [XmlIgnore]
    float currentEnergy;

    [XmlAttribute("needMetal")]
    public int needMetal;

    [XmlAttribute("needCrystal")]
    public int needCrystal;

    [XmlAttribute("dps")]
    public int dps;

    /// <summary>
    /// Comma-separated ints, at most three, parsed into weaponArgs.
    /// </summary>
    [XmlAttribute("weaponDps")]
    public string weaponDps;

    [XmlIgnore]
    public int[] weaponArgs;

    [XmlAttribute("needLevel")]
    public int needLevel;

    [XmlAttribute("needPop")]
    public int needPop;

    [XmlAttribute("lockSpeed")]
    public float lockSpeed = 1f;

    [XmlAttribute("speed")]
    public float speed = 10;

    [XmlAttribute("range")]
    public float range = 10;

    [XmlAttribute("rangeMin")]
    public float rangeMin;

    [XmlAttribute("alert")]
    public float alert = 10;

    [XmlAttribute("tons")]
    public int tons;

    [XmlAttribute("jumpCD")]
    public int jumpCD;

    [XmlAttribute("techList")]
    public string techList = string.Empty;

    /// <summary>
    /// Comma-separated weapon sids. Entries that do not parse or have no sample are skipped.
    /// </summary>
    [XmlAttribute("weapon")]
    public string weapon = string.Empty;

    [XmlAttribute("count")]
    short count;

    [XmlAttribute("weaponCD")]
    public float weaponCD;

    [XmlAttribute("destroyEffect")]
    public string destroyEffect;

    [XmlAttribute("destroySound")]
    public string destroySound;

    [XmlAttribute("jumpSound")]
    public string jumpSound;


    [XmlAttribute("buildIconPath")]
    public string buildIconPath;

    /// <summary>
    /// 生产时间
    /// </summary>
    [XmlAttribute("buildTime")]
    public int buildTime;

    /// <summary>
    /// Bit flags tested by the is methods below: 1 shackle, 2 burn, 4 drag, 8 hide.
    /// </summary>
    [XmlIgnore]
    public int buffState;

    [XmlIgnore]
    public FlagshipRepairEvent repairEvent;
    /// <summary>
    /// Keyed by ability type, so a ship holds at most one ability per type.
    /// </summary>
    [XmlIgnore]
    public Dictionary<int, Ability> abilitys = new Dictionary<int, Ability>();

    [XmlIgnore]
    public ArrayList techs;

    [XmlIgnore]
    public List<Weapon> weapons;


    [XmlIgnore]
    public HpChangeEvent hpChangeEvent;

    [XmlIgnore]
    public MpChangeEvent mpChangeEvent;

    [XmlIgnore]
    public ShipDieEvent shipDieEvent;

    /// <summary>
    /// Static, so one listener set serves every ship, and it receives the ship type rather than the
    /// instance.
    /// </summary>
    [XmlIgnore]
    public static ShipAdvanceUpEvent shipAdvanceUpEvent;

    [XmlIgnore]
    public float maxWeaponCD;

    public static int ARMOR_1 = 1;
    public static int ARMOR_2 = 2;
    public static int ARMOR_3 = 3;

    public static int KIND_NORMAL = 1;
    public static int KIND_FLAG = 2;
    public static int KIND_TURRET = 3;
    public static int KIND_COLONIAL = 4;

    public static short COLONIALSHIP = 101;
    public static int TYPE_3_ASAULT = 3, TYPE_4_FIGHTER = 4, TYPE_5_COLLECTOR = 5, TYPE_6_DESTROYER = 6;

    public Ship()
    {

    }

    /// <summary>
    /// Orders by ascending sid. Equal sids yield 0.
    /// </summary>
    public int CompareTo(Ship other)
    {
        if (sid < other.sid)
            return -1;
        else if (sid > other.sid)
            return 1;
        else
            return 0;
    }


    public byte AdvanceLevel
    {
        get { return advanceLevel; }
        set
        {
            advanceLevel = value;
            if (shipAdvanceUpEvent != null)
                shipAdvanceUpEvent(type, advanceLevel);
        }
    }

    /// <summary>
    /// Adds the summed ability factors as a fraction of the base. For example, life 100 with life
    /// factors 0.1 and 0.2 shows 130. The other View properties work the same way, and ViewDps
    /// truncates to int.
    /// </summary>
    public float ViewLife
    {
        get
        {
            return life + life * getAllAbilityArmor();
        }
    }


    public int ViewDps
    {
        get
        {
            return (int)(dps + dps * getAllAbilityDPS());
        }
    }

    public float ViewSpeed
    {
        get
        {
            return speed + speed * getAllAbilitySpeed();
        }
    }


    public float ViewRange
    {
        get
        {
            return range + range * getAllAbilityRange();
        }
    }

    /// <summary>
    /// Advanced ships use a suffixed model path. For example, level 2 gives path + "_02".
    /// </summary>
    public string getPath()
    {
        if (advanceLevel > 0)
        {
            return path + "_0" + advanceLevel.ToString();
        }
        else
        {
            return path;
        }
    }

    /// <summary>
    /// Each of these sums one factor over all abilities. With no abilities the sum is 0, so the
    /// View values equal the base values.
    /// </summary>
    public float getAllAbilityDPS()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrAttackFactor;
        }
        return factor;
    }

    public float getAllAbilityArmor()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrLifeFactor;
        }
        return factor;
    }

    public float getAllAbilitySpeed()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrSpeedFactor;
        }
        return factor;
    }

    public float getAllAbilityRange()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrRangeFactor;
        }
        return factor;
    }

    public float getAllAbilityHitDecay()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrHitDecayFactor;
        }
        return factor;
    }

    public float getAllAbilityHitRadius()
    {
        float factor = 0;
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            factor += pair.Value.incrHitRadiusFactor;
        }
        return factor;
    }

    /// <summary>
    /// abilitys is keyed by the same type, so this scan finds the entry a key lookup would, or
    /// null.
    /// </summary>
    public Ability getAbility(int type)
    {
        foreach (Ability ability in abilitys.Values)
        {
            if (ability.type == type)
                return ability;
        }

        return null;
    }

    /// <summary>
    /// 造船时间
    /// </summary>
    public int BuildTime
    {
        get
        {
            // When the player's corps has tech 2, its increasePer shortens the time. For example,
            // buildTime 60 with 0.2 gives (int)48. A missing player, corps or tech leaves the base
            // time.
            if (Player.player != null && Player.player.corps != null && Player.player.corps.techMap.ContainsKey(2))
            {
                return (int)(buildTime * (1 - Player.player.corps.techMap[2].increasePer));
            }
            return buildTime;
        }
    }


    public string getLevelName()
    {
        // AdvanceLevel is clamped to 0..5 before building the localisation key. For example, 3
        // gives advanced_name_03.
        return Localization.Get("advanced_name_0" + Mathf.Clamp(AdvanceLevel, 0, 5));
    }

    /// <summary>
    /// Compares against base life, not ViewLife.
    /// </summary>
    public bool isHealth()
    {
        return this.currentLife >= this.life;
    }


    public bool isShackle()
    {
        // For example, buffState 5 has bits 1 and 4, so isShackle and isDrag are both true.
        return (this.buffState & 1) == 1;
    }

    public bool isBurn()
    {
        return (this.buffState & 2) == 2;
    }

    public bool isDrag()
    {
        return (this.buffState & 4) == 4;
    }

    public bool isHide()
    {
        return (this.buffState & 8) == 8;
    }

    public float getWeaponMaxCD()
    {
        // Returns a fixed 0.2 whatever the weapons are. initWeapons stores it in maxWeaponCD.
        return 0.2f;
    }


    public short Count
    {
        get
        {
            return this.count;
        }
        // Negative values are stored as 0.
        set
        {
            this.count = value;
            if (count < 0)
                count = 0;
        }
    }


    public string getWeaponIcon()
    {
        // atkType comes from the strongest weapon in initWeapons, and unknown types fall back to a
        // generic icon.
        switch (atkType)
        {
            case 1: return "Icon_Attack_Cannon";

            case 2: return "Icon_Attack_Laser";

            case 3: return "Icon_Attack_Missile";

        }

        return "Icon_dmg_01";
    }

    public string getArmorIcon()
    {
        // Unknown armour types share the icon of type 3.
        switch (armorType)
        {
            case 1: return "Icon_Shield_Energy";

            case 2: return "Icon_Shield_Armor";

            case 3: return "Icon_Shield_Structure";

        }

        return "Icon_Shield_Structure";
    }

    public float CurrentEnergy
    {
        get
        {
            return currentEnergy;
        }
        set
        {
            // Clamped to 0..energy before the callback, which receives the clamped value and the
            // maximum.
            currentEnergy = Mathf.Clamp(value, 0, energy);
            if (mpChangeEvent != null)
            {
                mpChangeEvent(currentEnergy, energy);
            }
        }
    }

    public float CurrentLife
    {
        get
        {
            return currentLife;
        }
        set
        {
            // Clamped to 0..life. The death callback fires on every set that lands at 0, not only
            // the first.
            currentLife = Mathf.Clamp(value, 0, life);
            if (currentLife < 0)
                currentLife = 0;
            if (hpChangeEvent != null)
            {
                hpChangeEvent(currentLife, life);
            }
            if (currentLife <= 0)
            {
                if (shipDieEvent != null)
                {
                    shipDieEvent(this);
                }
            }
        }
    }

    /// <summary>
    /// Writes the backing fields, so no hp, mp or death callbacks fire.
    /// </summary>
    public void reset()
    {
        currentLife = life;
        currentEnergy = energy;
    }

    public bool isDie()
    {
        return currentLife <= 0;
    }


    public delegate void HpChangeEvent(float now, float all);

    public delegate void MpChangeEvent(float now, float all);

    public delegate void ShipAdvanceUpEvent(byte shipType, byte advanceLevel);

    public delegate void ShipDieEvent(Ship ship);

    public override void init()
    {
        base.init();
        // Life starts full before the derived data is built, and currentEnergy is not touched
        // here.
        currentLife = life;
        initArmor();
        initAbilities();
        initWeapons();
    }

    public void initAbilities()
    {
        // Cleared first so init can run again without duplicate keys.
        abilitys.Clear();
        if (!string.IsNullOrEmpty(abilities))
        {
            string[] strArray = abilities.Split(':');
            for (int i = 0; i < strArray.Length; i++)
            {
                // Each sid must exist in the ability table and give a distinct type, since a
                // repeated type makes Dictionary.Add throw.
                Ability ability = SampleFactory.abilitySample.getInstance(short.Parse(strArray[i])) as Ability;
                abilitys.Add(ability.type, ability);
            }
        }
    }

    public void initArmor()
    {
        // Always three slots, and fewer values leave the rest at 0. fightBytesRead later reads
        // exactly this many floats into it.
        armorArgs = new float[3];
        if (!string.IsNullOrEmpty(armorValue))
        {
            string[] strs = armorValue.Split(new char[] { ',' });
            for (int i = 0; i < strs.Length; i++)
            {
                armorArgs[i] = float.Parse(strs[i]);
            }
        }
    }

    public void initWeapons()
    {
        weapons = new List<Weapon>();

        // Same scheme as armour, using ints. For example, "10,20" gives {10, 20, 0}.
        weaponArgs = new int[3];
        if (!string.IsNullOrEmpty(weaponDps))
        {
            string[] strs = weaponDps.Split(new char[] { ',' });
            for (int i = 0; i < strs.Length; i++)
            {
                weaponArgs[i] = int.Parse(strs[i]);
            }
        }

        if (string.IsNullOrEmpty(weapon))
            return;
        string[] weaponsSample = weapon.Split(new char[] { ',' });
        if (weaponsSample == null || weaponsSample.Length == 0)
            return;

        // atkType follows the weapon with the highest atk. For example, atk 20 (type 1) then atk
        // 35 (type 3) gives atkType 3. Ties keep the earlier weapon, and weapons all at atk 0
        // leave atkType unchanged.
        float maxatk = 0;
        foreach (string weaponStr in weaponsSample)
        {
            short sid = 0;
            if (!short.TryParse(weaponStr, out sid))
                continue;

            sid = short.Parse(weaponStr);
            Weapon w = SampleFactory.weaponSample.getInstance(sid) as Weapon;
            if (w == null)
                continue;
            if (w.atk > maxatk)
            {
                maxatk = w.atk;
                atkType = (byte)w.attackType;
            }
            weapons.Add(w);
        }

        maxWeaponCD = getWeaponMaxCD();

    }

    /// <summary>
    /// Weapons and abilities get fresh clones, so battle changes on one ship do not reach its
    /// template, but armorArgs and weaponArgs stay shared with the source. weapons must be
    /// non-null, so init must have run first.
    /// </summary>
    public override object Clone()
    {
        Ship ship = (Ship)base.Clone();

        ship.weapons = new List<Weapon>();
        foreach (Weapon weapon in weapons)
            ship.weapons.Add((Weapon)weapon.Clone());


        ship.abilitys = new Dictionary<int, Ability>();
        foreach (KeyValuePair<int, Ability> pair in abilitys)
        {
            ship.abilitys.Add(pair.Key, (Ability)pair.Value.Clone());
        }

        return ship;
    }

    /// <summary>
    /// Overwrites combat stats from a fight message in fixed server order. Zero values are logged
    /// but kept, except alert, which falls back to range, and speed 0 is accepted for turrets. An
    /// unknown weapon sid returns null at once, leaving the rest of this ship's bytes unread.
    /// </summary>
    public Ship fightBytesRead(TorleVan.Net.ByteBuffer data)
    {
        advanceLevel = data.readByte_();
        count = data.readShort();
        life = data.readFloat();
        if (life == 0)
            Debug.LogError("ship[" + sid + "] life is 0");
        weaponCD = data.readFloat();
        energy = data.readFloat();
        mpReload = data.readFloat();
        armorType = data.readByte_();

        for (int i = 0; i < this.armorArgs.Length; i++)
        {
            armorArgs[i] = data.readFloat();
            if (armorArgs[i] == 0)
                Debug.LogError("ship[" + sid + "] armorArgs[" + i + "] is 0");
        }

        lockSpeed = data.readFloat();
        if (lockSpeed == 0)
            Debug.LogError("ship[" + sid + "] lockSpeed is 0");
        range = data.readFloat();
        if (range == 0)
            Debug.LogError("ship[" + sid + "] range is 0");
        rangeMin = data.readFloat();
        alert = data.readFloat();
        if (alert == 0)
            alert = range;
        speed = data.readFloat();
        if (kind != Ship.KIND_TURRET && speed == 0)
            Debug.LogError("ship[" + sid + "] speed is 0");

        byte weaponCount = data.readByte_();
        // Weapons built from XML are dropped and replaced by the server's list.
        weapons.Clear();
        for (int i = 0, itmp = weaponCount; i < itmp; ++i)
        {
            short wsid = data.readShort();
            Weapon weapon = SampleFactory.weaponSample.getInstance(wsid) as Weapon;
            if (weapon == null)
            {
                Debug.LogError("weapon sid err:" + wsid + "  shipsid=" + sid);
                return null;
            }
            weapon.fightBytesRead(data);
            weapons.Add(weapon);
        }

        bool repairExist = data.readBool();
        if (repairExist)
        {
            repairEvent = new FlagshipRepairEvent();
            repairEvent.bytesRead(data);
        }


        return this;
    }

    /// <summary>
    /// Reads player-specific state: advance level and count, then ability upgrades that replace any
    /// ability of the same type or add a new one. All other stats keep their template values.
    /// </summary>
    public override Sample bytesRead(TorleVan.Net.ByteBuffer data)
    {
        advanceLevel = data.readByte_();
        count = data.readShort();

        byte abilityUpgradeCount = data.readByte_();
        for (byte i = 0; i < abilityUpgradeCount; i++)
        {
            Ability ability = Ability.bytesReadAbility(data);
            if (abilitys.ContainsKey(ability.type))
            {
                abilitys[ability.type] = ability;
            }
            else
            {
                abilitys.Add(ability.type, ability);
            }
        }

        return this;
    }


    /// <summary>
    /// Reads only the optional repair event, which is flagged by a leading bool.
    /// </summary>
    public Sample flagShipBytesRead(TorleVan.Net.ByteBuffer data)
    {
        bool repairExist = data.readBool();
        if (repairExist)
        {
            repairEvent = new FlagshipRepairEvent();
            repairEvent.bytesRead(data);
        }
        return this;
    }
}
