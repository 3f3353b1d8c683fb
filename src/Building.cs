/*
 * Holds one building level's data, read from XML attributes, together with runtime state such as
 * location, current life and a pending upgrade event. findFirstBuilding copies a template from
 * SampleFactory.buildingSample. checkBuild then decides whether the player may build or upgrade
 * it. It runs the command-center and player-level checks for the building's location first, then
 * the free-worker, metal and crystal checks, and stops at the first failure with a warning or a
 * purchase offer. bytesRead fills in an optional upgrade event from a ByteBuffer. BuildingInfo is
 * a plain row of display values that subclasses can return from getInfo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using TorleVan;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;


public class Building : Sample {

	 public byte Index
	{
		get{return this.type;}
		set{this.type = value;}
	}
	
	public byte Level
	{
		get{return this.level;}
		set{this.level = value;}
	}

    //建筑类型
    public static byte BLD_COMMAND_CENTER = 1;
    public static byte BLD_TECH = 21;
    public static byte BLD_STARGATE = 52;
	
	/// <summary>
	/// AMMUNITION and BLD_SHIPYAD share the value 72, so a type comparison against either matches
	/// the same buildings.
	/// </summary>
	public static byte AMMUNITION = 72;
	public static byte BLD_STORE_METAL = 7;
	public static byte BLD_STORE_CRYSTAL = 6;
	public static byte BLD_HANGAR = 57;
	public static byte BLD_MINERALS = 62;
	public static byte BLD_FLAGSHIP = 51;
	public static byte BLD_COLONIZE = 80;
	public static byte BLD_SHIPYAD = 72;

    [XmlAttribute("level")]public byte level = 1;
	[XmlIgnore]public int buildLocation;
	[XmlAttribute ("life")]public float life;
	[XmlIgnore]public float currentLife;
    [XmlAttribute("type")]public byte type;
    [XmlAttribute("needMainLevel")]public int needMainLevel;
    [XmlAttribute("exp")]public int exp;
    [XmlAttribute("needColoLevel")]public int needColoLevel;
    [XmlAttribute("lastLevelSid")]public short lastLevelSid;
    [XmlAttribute("nextLevelSid")]public short nextLevelSid;
    [XmlAttribute("levelUpMetal")]public int levelUpMetal;
    [XmlAttribute("levelUpCrystal")]public int levelUpCrystal;
    [XmlAttribute("levelUpPrana")]public int levelUpPrana;
    [XmlAttribute("levelUpTime")]public int levelUpTime;
	[XmlAttribute("armorType")]public byte  armorType;
	[XmlAttribute("armorValue")]public string  armorValue;
	/// <summary>
	/// Never filled from XML; it keeps its three zero slots unless other code writes them.
	/// </summary>
	[XmlIgnore]public float[] armorArgs = new float[3];
	[XmlIgnore]public UnityEngine.Vector3 position = UnityEngine.Vector3.zero;
    [XmlAttribute("bldInfo")]public string bldInfo;
    [XmlAttribute("buildIcon")]public string buildIcon;
    [XmlAttribute("unLockIcons")]public string unLockIcons;

    [XmlAttribute("destroyEffect")]public string destroyEffect;
    [XmlAttribute("destroySound")]public string destroySound;

    [XmlIgnore] public int sortIndex;
	
	[XmlIgnore]public BuildingEvent upgradeEvent;
    [XmlIgnore]
    public BuildingEvent UpgradeEvent
    {
        get { return upgradeEvent; }
		set { upgradeEvent = value; }
    }

    public int LevelUpTime
    {
        get
        {
            if (Player.player != null && Player.player.corps != null && Player.player.corps.techMap.ContainsKey((byte)1))
            {
                // Player tech entry 1 shortens the upgrade by its increasePer fraction, and the
                // cast truncates. For example, 600 with increasePer 0.25 gives 450. Without a
                // player, corps or that tech, the raw XML time is returned.
                return (int)(levelUpTime * (1.0f - Player.player.corps.techMap[(byte)1].increasePer));
            }
            else
            {
                return levelUpTime;
            }
        }
    }
	
	public void fightReset(){
		this.currentLife = this.life;
	}

    public static Building findFirstBuilding(byte buildingType)
    {
        foreach (Building b in SampleFactory.buildingSample)
        {
            if (b.type == buildingType)
            {
                // Returns a clone so that callers can change level, life or position without
                // altering the shared template. Returns null when no template has the type.
                return (Building)b.Clone();
            }
        }
        return null;
    }

    public virtual bool inWorking()
    {
        return false;
    }
    public bool checkBuild()
    {
        Debug.Log("----------checkBuild----------buildLocation="+ buildLocation);
        // Location 1 is home and 2 is colony. Any other value skips the level checks but still
        // runs the worker and resource checks below.
        if (this.buildLocation == 1) //home border
        {
            if (this.type != BLD_COMMAND_CENTER)
            {
                if (Player.player.Buildings.ContainsKey(BLD_COMMAND_CENTER))
                {
                    if (Player.player.Buildings[BLD_COMMAND_CENTER].Level < this.needMainLevel)
                    {
                        // For Arabic the required level goes before the text; other languages
                        // append it after.
                        if (Localization.language == "AR")
                        {
                             UIManager.popWarning(needMainLevel + " " + Localization.Get("need_commandCenter_level"));
                        }
                        else
                        {
                        UIManager.popWarning(Localization.Get("need_commandCenter_level") + needMainLevel);
                        }
                        return false;
                    }
                }
                else //没有指挥部
                {
                   UIManager.popWarning("no_comandCenter");
                    return false;
                }
            }
            else //指挥部升级判断玩家等级
            {
                if (Player.player.Buildings.ContainsKey(BLD_COMMAND_CENTER))
                {
                    // When the command center itself is upgraded, the player-level rule comes from
                    // the next level's sample, found through nextLevelSid. If that sample is
                    // missing, for example at the top level, the check is skipped. The cast
                    // requires that sample to be a CenterBuilding.
                    Sample building = SampleFactory.buildingSample.@get(Player.player.Buildings[BLD_COMMAND_CENTER].nextLevelSid);
                    if (building != null)
                    {
                        CenterBuilding center = (CenterBuilding)building;
                        if (Player.player.Level < center.needPlayLevel)
                        {
                            UIManager.popWarning("player_level_not_enough_cnt_levelup_building");
                            return false;
                        }
                    }
                }
            }
        }
        else if (this.buildLocation == 2)//colony border
        {
            Debug.Log("center Level=" + Player.player.Buildings[BLD_COMMAND_CENTER].Level + "/needMainLevel=" + this.needMainLevel);
            // Colony building depends on the home command center's level, checked against this
            // template's needMainLevel.
            if (Player.player.Buildings[BLD_COMMAND_CENTER].Level < this.needMainLevel)
            {
                if (Localization.language == "AR")
                {
                    UIManager.popWarning(needMainLevel + " " + Localization.Get("need_commandCenter_level"));
                }
                else
                {
                    UIManager.popWarning(Localization.Get("need_commandCenter_level") + needMainLevel);
                }

                return false;
            }
        }

        // Resources are checked only after a free worker is confirmed, so only one prompt is shown
        // at a time.
        if (!Player.player.haveSCV())
        {
            UIManager.popWarning("not_enough_SCV", StatusBar_View.showBuyScv);
            return false;
        }
        // A zero cost skips the check. The purchase offer carries the shortfall, so a cost of 500
        // metal with 320 in stock offers 180 metal. Metal goes in the second argument of
        // popCoinBuyRes and crystal in the first.
        if (levelUpMetal > 0 && Player.player.Metal < levelUpMetal)
        {
            StatusBar_Model.popCoinBuyRes(0, Mathf.Max(levelUpMetal - Player.player.Metal, 0));
            return false;
        }
        if (levelUpCrystal > 0 && Player.player.Crystal < levelUpCrystal)
        {
            StatusBar_Model.popCoinBuyRes(Mathf.Max(levelUpCrystal - Player.player.Crystal, 0), 0);

            return false;
        }
		
		return true; 
	}

    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
    }
    public override Sample bytesRead(ByteBuffer data)
    {


        // A boolean flag comes before the event data. When it is false nothing more is read, and
        // upgradeEvent keeps whatever it held before.
        if (data.readBool() == true)
        {
			upgradeEvent = new BuildingEvent();
			upgradeEvent.bytesRead(data);
        }
        return this;
    }

    /// <summary>
    /// The base class has no display rows and returns null, so callers must handle null unless a
    /// subclass overrides this.
    /// </summary>
    public virtual List<BuildingInfo> getInfo()
    {
        return null;
    }
}

/// <summary>
/// One display row for a building stat: an icon, a name, the current and next-level percentages,
/// and an integer value with an offset.
/// </summary>
public class BuildingInfo
{
    public BuildingInfo(string icon, string name, float percent, float nextPercent, int value, int offset)
    {
        this.icon = icon;
        this.name = name;
        this.percent = percent;
        this.nextPercent = nextPercent;
        this.value = value;
        this.offset = offset;
    }

    public string icon;
    public string name;
    public float percent;
    public float nextPercent;
    public int value;
    public int offset;
}
