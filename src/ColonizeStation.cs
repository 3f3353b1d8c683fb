/*
 * Models a player's colonize station. Static fields come from XML samples, while live state
 * (refine buildings, forts, fleets and abilities) is filled from network buffers. bytesRead and
 * fightBytesRead each clear and rebuild the building and fort maps from SampleFactory instances,
 * then call bytesReadFleets, which replaces the fleet list and raises fleetsChange. Clone gives
 * each copy its own empty collections, so a copy does not share these maps and lists with the
 * sample. Static delegates report advance-level changes and turret installs or removals, and
 * abilities looked up by type adjust the population and life getters.
 */
using UnityEngine;
using TorleVan.Net;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;


public class	ColonizeStation:Building
{
    /// <summary>
    /// Because this is static, one handler serves every station; the AdvanceLevel setter raises it
    /// with the station's uid.
    /// </summary>
    [XmlIgnore]
    public static ColonizeAdvanceUpEvent colonizeAdvanceUpEvent;
    public delegate void ColonizeAdvanceUpEvent(int uid, byte advanceLevel);
    public delegate void ColonizeStationUpgrade(ColonizeStation station);
    public enum ViewMode
    {
        HOME,
        BATTLE,
        FACTORY
    }
    public enum State : byte
    {
        FREE,
        DEFEND_HOME
    }
    public ViewMode viewMode = ViewMode.HOME;
    public int uid;
    public byte advanceLevel;//家园Advance等级
    public byte AdvanceLevel
    {
        get
        {
            return this.advanceLevel;
        }
        set
        {
            // Only assignment through this property notifies listeners; bytesRead and
            // fightBytesRead write the field directly and raise nothing.
            this.advanceLevel = value;
            if (colonizeAdvanceUpEvent != null)
            {
                colonizeAdvanceUpEvent(uid, advanceLevel);
            }
        }
    }
    public State state;
    public int planetId;
	
	[XmlAttribute("unlockAmm")]
    public string unlockAmm;//解锁炮台类型
    [XmlIgnore]
    public int[] unlockAmmList;

    [XmlAttribute("popNum")]
    public int popNum;
    [XmlIgnore]
    public int PopNum
    {
        get
        {
            // Ability type 84 adds a ship population bonus, and the int cast truncates it: popNum
            // 10 with incrShipPop 2.7 gives 12.
            Ability ability = getAbility(84);
            if (ability != null)
                return popNum + (int)ability.incrShipPop;
            return popNum;
        }
    }
    [XmlAttribute("fortPopNum")]
    public int fortPopNum;
    [XmlIgnore]
    public int FortPopNum
    {
        get {
            // Same pattern as PopNum, using ability type 83 and incrFortPop.
            Ability ability = getAbility(83);
            if (ability != null)
                return fortPopNum + (int)ability.incrFortPop;
            return fortPopNum;
        }
    }
	
    [XmlAttribute("unlockType")]
    public string unlockType;
    [XmlIgnore]
    public int[] unlockBlds;

    [XmlIgnore]
    public Dictionary<byte, Building> buildings = new Dictionary<byte, Building>();
    [XmlIgnore]
    public Dictionary<byte, Fort> forts = new Dictionary<byte, Fort>();
    [XmlIgnore]
    public ArrayList fleets = new ArrayList();

    [XmlAttribute("defaultSkinSid")]
    public short defaultSkinSid;
    [XmlIgnore]
    public short skinSid;

    public string getLevelName()
    {
        // advanceLevel is a byte, so clamping to 5 keeps the key within advanced_name_00 to
        // advanced_name_05.
        return Localization.Get("advanced_name_0" + Mathf.Clamp(advanceLevel, 0, 5));
    }
    public string getPath()
    {
        // Level 0 uses the base path; level 3 turns path into path_03.
        return advanceLevel > 0 ? path + "_0" + advanceLevel : path;
    }
    [XmlIgnore]
    public float ViewLife
    {
        get
        {
            // Life is scaled by the summed ability life factors: life 1000 with factors 0.1 and
            // 0.05 gives 1150.
            return life + life * getAllAbilityArmor();
        }
    }
    public float getAllAbilityArmor()
    {
        float armor = 0;
        foreach (var ab in abilitys)
        {
            armor += ab.Value.incrLifeFactor;
        }
        return armor;
    }

    public void setRefineDredgerVisiable(bool isVisiable)
    {
        foreach (var d in buildings)
        {
            // Only refine buildings carry a dredger; noDredger is set to the inverse of
            // isVisiable.
            if (d.Value is RefineBuilding) {
                ((RefineBuilding)d.Value).noDredger = isVisiable ? false : true;
            }
        }
    }

    [XmlIgnore]
	public ColonizeShipUpgradeEvent colonizeUpgradeEvent;
    [XmlIgnore]
    public Dictionary<int, Ability> abilitys = new Dictionary<int, Ability>();
    /// <summary>
    /// Scans the values by each ability's own type field, not by dictionary key, and returns the
    /// first match or null.
    /// </summary>
    public Ability getAbility(int type)
    {
        foreach (var ability in abilitys.Values)
        {
            if (ability.type == type)
            {
                return ability;
            }
        }
        return null;
    }

    
	public static List<ColonizeStation> getAllColonize()
	{
		// Keeps one clone per station type, the first met in sample order; later samples of the
		// same type are skipped.
		var dic = new Dictionary<byte, ColonizeStation>();
		foreach (ColonizeStation c in SampleFactory.colonizeStation)
		{
			if(!dic.ContainsKey(c.type))
			{
				var cloneC = (ColonizeStation)c.Clone();
                dic.Add(c.type, cloneC);
			}
		}
        var list = new List<ColonizeStation>();
        Debug.Log("ColonizeStation count=" + list.Count);
        foreach (var c in dic.Values)
        {
            list.Add(c);
        }
		return list;
	}
	
	public void sendRefreshRes()
	{
        ByteBuffer data = new ByteBuffer();

        // Request packet: short 3010, then byte 11, then this station's uid.
        data.writeShort(3010);
        data.writeByte_(11);
        data.writeInt(uid);
        GameTcpClient.Send(data);
	}
    public delegate void InstallTurret(ColonizeStation colonizeStation, int index, Fort newFort);
    public delegate void UnInstallTurret(ColonizeStation colonizeStation,int index);

    [XmlIgnore]
    public FleetsChange fleetsChange;
    public delegate void FleetsChange(ArrayList fleets);
    [XmlIgnore]
    public static InstallTurret installTurretEvent;
    [XmlIgnore]
    public static UnInstallTurret unInstallTurretEvent;
    [XmlIgnore]
    public ColonizeStationUpgrade buidOverEvent;
	public void installTurret(byte index,Fort newFort)
	{
        // Dictionary.Add throws if the index already holds a fort, so an occupied slot must be
        // emptied with unInstallTurret first.
        forts.Add(index, newFort);
        if (installTurretEvent != null)
        {
            installTurretEvent(this, index, newFort);
        }
	}

    public int getTurretPop()
    {
        int turretPop = 0;
        foreach (Fort f in forts.Values)
        {
            // Sums needPop over the installed forts; the result is 0 when none are installed.
            turretPop += f.needPop;
        }
        return turretPop;
    }
    public void replaceBuilding(Building building)
    {
        ((RefineBuilding)building).colonizeShipUid = this.uid;
        // Inserts or overwrites by building type, so the station holds at most one building per
        // type.
        if (buildings.ContainsKey(building.type))
        {
            buildings[building.type] = building;
        }
        else
        {
            buildings.Add(building.type, building);
        }
    }
    public bool checkBuild(byte bldType)
    {
        if (this.buildings.ContainsKey(bldType))
        {
            return true;
        }
        return false;
    }

    public int getFleetCap()
    {
        // Sums the needPop of each fleet's ship, looked up by ShipSid in the player's ship table;
        // returns 0 when no player is loaded.
        if (Player.player != null)
        {
            int needPop = 0;
            foreach (CombatUnit fleet in fleets)
            {
                needPop += Player.player.Ships[fleet.ShipSid].needPop;
            }
            return needPop;
        }
        return 0;
    }
    public void reset()
    {
        currentLife = life;
    }
	public void unInstallTurret(byte index)
	{
        // Removing an empty slot does nothing and raises no event.
        if (forts.ContainsKey(index))
        {
            forts.Remove(index);
            if (unInstallTurretEvent != null)
            {
                unInstallTurretEvent(this, index);
            }
        }
	}

    public void initUnlockList()
    {
        unlockAmmList = ToolKit.SplitStringToInts(unlockAmm);
    }
	
	public bool checkTurretUnlock(int index)
	{
        // Parses on first use when the list has not already been filled, for example by Clone.
        if (unlockAmmList == null)
        {
            initUnlockList();
        }
        if (unlockAmmList != null)
        {
            foreach (int un in unlockAmmList)
            {
                if (un == index)
                {
                    return true;
                }
            }
        }
		return false;
	}
	public override object Clone()
	{
        // The four collections are replaced with new empty ones and both unlock lists are parsed
        // again, so the copy starts with no live state of its own.
        ColonizeStation c = (ColonizeStation)base.Clone();
        c.buildings = new Dictionary<byte, Building>();
        c.forts = new Dictionary<byte, Fort>();
        c.fleets = new ArrayList();
        c.abilitys = new Dictionary<int, Ability>();
        c.unlockAmmList = ToolKit.SplitStringToInts(this.unlockAmm);
        c.unlockBlds = ToolKit.SplitStringToInts(this.unlockType);
		return c;
	}
	
	public override Sample bytesRead(ByteBuffer data)
	{
		// Reads in this order: level, uid, state, planet, abilities, buildings, forts, fleets, an
		// optional upgrade and the skin.
		advanceLevel = data.readByte_ ();
        uid = data.readInt();
        state = (State)data.readByte_();
        planetId = data.readInt();
        byte abLength = data.readByte_();
        for (byte i = 0; i < abLength; i++)
        {
            Ability ability = Ability.bytesReadAbility(data);
            if (ability != null)
            {
                // If an ability type repeats, the last one read is kept.
                if (abilitys.ContainsKey(ability.type))
                    abilitys[ability.type] = ability;
                else
                    abilitys.Add(ability.type, ability);
            }
            else
            {
                Debug.LogError("bytesReadAbility ERRO");
            }
        }
		byte blength = data.readByte_();
        buildings.Clear();
		for(int i=0;i<blength;i++){
			short sid = data.readShort();
			Sample s = SampleFactory.buildingSample.getInstance(sid);
			if(s == null){
				Debug.LogError ("Colonize Building sid Erro"+sid);
				// Stops on an unknown sid and returns null, leaving the buffer partly consumed and
				// the station half filled.
				return null;
			}
            if (s is RefineBuilding)
            {
                RefineBuilding rfb = (RefineBuilding)s;
                rfb.colonizeShipUid = uid;
                rfb.bytesRead(data);
                buildings.Add(rfb.type, rfb);
            }
		}
		byte flength = data.readByte_();
        forts.Clear();
        Fort fort = null;
		for(int i=0;i<flength;i++){
			short sid = data.readShort();
			fort = (Fort)SampleFactory.fortSample.getInstance(sid);
			if(fort == null){
				Debug.LogError ("Fort sid Erro"+sid);
				return null;
			}
            fort.bytesRead(data);
            // Forts are keyed by the index each one reads from the buffer, not by loop order.
            forts.Add(fort.index, fort);
		}
		bytesReadFleets (data);

		// Reset first, so a station with no pending upgrade does not keep one from an earlier
		// read.
		colonizeUpgradeEvent = null;
		if(data.readBool())
		{
			colonizeUpgradeEvent=new ColonizeShipUpgradeEvent();
			colonizeUpgradeEvent.bytesRead(data);
		}
        skinSid = data.readShort();
        Debug.Log("ColonizeStation bytesRead skinSid=" + skinSid);
		return this;
	}
	
	public ColonizeStation fightBytesRead(ByteBuffer data)
	{	
		// Battle variant: reads life and armor values instead of uid, state, planet and abilities,
		// and restores currentLife to full.
		advanceLevel = data.readByte_ ();
		life = data.readFloat ();
		currentLife = life;
		armorType = data.readByte_ ();
        // Fills the existing armorArgs array in place, so its length must match the number of
        // floats sent.
        for (int i = 0; i < armorArgs.Length; i++)
        {
			armorArgs[i] = data.readFloat ();
		}
		byte bLength = data.readByte_ ();
        RefineBuilding rb = null;
        buildings.Clear();
		for (int i = 0; i < bLength; i++)
		{
			short sid = data.readShort ();
			// Here every building sid is cast straight to RefineBuilding.
			rb =(RefineBuilding) SampleFactory.buildingSample.getInstance (sid);
			if (rb == null)
			{
				Debug.LogError ("RefineBuilding sid Erro" + sid);
				return null;
			}
            // uid is not read in this message, so the station keeps the uid it already had.
            rb.colonizeShipUid = uid;
			rb.fightBytesRead (data);
			buildings.Add (rb.type,rb);
		}
		byte fLength = data.readByte_ ();
        forts.Clear();
        Fort fort = null;
		for (int i = 0; i < fLength; i++)
		{
			short sid = data.readShort ();
			fort=(Fort)SampleFactory.fortSample.getInstance (sid);
			if (fort == null)
			{
				Debug.LogError ("Fort sid Erro" + sid);
				return null;
			}
			fort.fightBytesRead (data);
			forts.Add (fort.index,fort);
		}
        bytesReadFleets (data);
        skinSid = data.readShort();
        Debug.Log("ColonizeStation fightBytesRead skinSid="+skinSid);
		return this;
	}
	
	public void bytesReadFleets(ByteBuffer data){
		// The fleet count is a short, unlike the byte counts used for abilities, buildings and
		// forts.
		int fleetNum = data.readShort ();
		fleets.Clear();
		CombatUnit combatUnit;
		for (int i=0;i<fleetNum;i++){
			combatUnit = new CombatUnit();
			combatUnit.defendBytesRead (data);
			fleets.Add (combatUnit);
		}
        // Listeners receive the same list instance that was just refilled.
        if (fleetsChange != null)
        {
            fleetsChange(fleets);
        }
	}
}
