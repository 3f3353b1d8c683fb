/*
 * Refinery building that holds its collector ships, a stored resource count and an optional
 * speed-up, and reports changes through callbacks. bytesRead rebuilds the ship list from the
 * server and may attach upgrade and speed-up events. Setting SpeedupEvent marks the building as
 * sped up until that event's time runs out. ResCount, getPro and getCap feed the isFull and
 * needCollect checks, and getInfo builds the capacity bar for the current and next level.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
public class RefineBuilding : Building
{

    public bool noDredger;

    [XmlAttribute("shipCount")]
    public int shipCount = 1;

    public int colonizeShipUid;

    /// <summary>
    /// Filled only from server data, never from XML. Clone gives every copy its own empty list.
    /// </summary>
    [XmlIgnore]
    public List<RefineShip> refineShips = new List<RefineShip>();


    [XmlAttribute("refineType")]
    public int refineType = 1;

    /// <summary>
    /// Raw state byte taken from bytesRead.
    /// </summary>
    public byte state;

    /// <summary>
    /// 加速需要钢铁
    /// </summary>
    [XmlAttribute("costMine")]
    public int costMine;

    /// <summary>
    /// 加速需要水晶
    /// </summary>
    [XmlAttribute("speedCosts")]
    public int speedCosts;

    /// <summary>
    /// Backing field. Write through InSpeedUp so speedUpChange hears of the change.
    /// </summary>
    [XmlIgnore]
    bool inSpeedUp = false;

    [XmlAttribute("resourceCap")]
    public int resourceCap;

    /// <summary>
    /// Writes through ResCount notify resCountChange, while direct writes to this public field stay
    /// silent.
    /// </summary>
    [XmlIgnore]
    public int resCount = 0;

    [XmlIgnore]
    public SpeedUpStateChange speedUpChange;
    [XmlIgnore]
    public ResCountChange resCountChange;

    [XmlIgnore]
    RefineSpeedUpEvent speedupEvent;


    /// <summary>
    /// Static, so it holds the value from the last getInfo call on any refinery.
    /// </summary>
    public static int CAP_MAX;

    public RefineBuilding()
    {
        this.buildLocation = 2;
        sortIndex = sid;
    }

    public static int CRYSTAL_MAX = 0;
    /// <summary>
    /// The memberwise copy would share refineShips with its source, so the clone gets a fresh empty
    /// list.
    /// </summary>
    public override object Clone()
    {
        RefineBuilding refine = (RefineBuilding)base.Clone();
        refine.refineShips = new List<RefineShip>();
        return refine;
    }

    public int ResCount
    {
        get
        {
            return resCount;
        }
        set
        {
            resCount = value;
            if (resCountChange != null)
            {
                resCountChange(resCount);
            }
        }
    }


    [XmlIgnore]
    public bool InSpeedUp
    {
        get { return inSpeedUp; }
        set
        {
            inSpeedUp = value;
            if (speedUpChange != null)
            {
                speedUpChange(inSpeedUp);
            }

        }
    }

    /// <summary>
    /// Assigning a non-null event hooks its timeOverAction to speedUpOver and sets InSpeedUp true,
    /// so the flag clears itself when the event ends. Assigning null leaves InSpeedUp as it was.
    /// </summary>
    [XmlIgnore]
    public RefineSpeedUpEvent SpeedupEvent
    {
        get { return speedupEvent; }
        set
        {
            speedupEvent = value;
            if (speedupEvent != null)
            {
                speedupEvent.timeOverAction = this.speedUpOver;
                this.InSpeedUp = true;
            }
        }
    }

    /// <summary>
    /// Returns the first ship with that uid, or null if none matches.
    /// </summary>
    public RefineShip getRefineShip(int uid)
    {
        foreach (RefineShip ship in refineShips)
        {
            if (ship.uid == uid)
            {
                return ship;
            }
        }
        return null;
    }


    /// <summary>
    /// Puts the new ship at the same index as the one with the same uid, keeping list order. With
    /// no match, the list is unchanged.
    /// </summary>
    public void replaceRefineShip(RefineShip ship)
    {
        for (int i = 0; i < refineShips.Count; i++)
        {
            if (refineShips[i].uid == ship.uid)
            {
                refineShips.Remove(refineShips[i]);
                refineShips.Insert(i, ship);
            }
        }
    }

    /// <summary>
    /// Sums proResource over all collector ships. An empty list gives 0.
    /// </summary>
    public int getPro()
    {
        int accPro = 0;
        foreach (RefineShip ship in refineShips)
        {
            accPro += ship.proResource;
        }
        return accPro;
    }


    public int getCap()
    {
        return resourceCap;
    }

    public bool isFull()
    {
        return resCount >= getCap();
    }

    /// <summary>
    /// At player level 2 or below, or with mission key 305 present, any non-negative count
    /// qualifies.
    /// </summary>
    public bool needCollect()
    {
        if (Player.player.Level <= 2 || Player.player.Missions.ContainsKey(305))
        {
            return resCount >= 0;
        }

        // Otherwise the threshold is total production / 60 * 5. For example, ships producing 120
        // in total need a count of 10.
        return resCount >= ((getPro() / 60.0f) * 5);
    }

    /// <summary>
    /// refineType 1 gets one icon, and every other type gets the second.
    /// </summary>
    public string getResIcon()
    {
        if (refineType == 1)
        {

            return "Icon_shop_resources_04";
        }
        else
        {

            return "Icon_shop_resources_01";
        }


    }



    void speedUpOver()
    {
        InSpeedUp = false;
    }

    /// <summary>
    /// Reads a fight snapshot. armorArgs must already be allocated, since its length decides how
    /// many floats are read. Each ship is read through RefineShip.fightBytesRead, which consumes
    /// only one short.
    /// </summary>
    public void fightBytesRead(TorleVan.Net.ByteBuffer data)
    {
        life = data.readFloat();
        armorType = data.readByte_();
        for (int i = 0; i < armorArgs.Length; i++)
        {
            armorArgs[i] = data.readFloat();
        }
        position.x = data.readFloat();
        position.y = data.readFloat();
        position.z = data.readFloat();
        // Cleared first so a repeated read replaces the ships rather than appending to them.
        refineShips.Clear();
        byte refineShipCount = data.readByte_();
        for (int i = 0; i < refineShipCount; i++)
        {
            RefineShip ship = SampleFactory.refineShipSample.getInstance(data.readShort()) as RefineShip;
            ship.fightBytesRead(data);
            refineShips.Add(ship);
        }
    }

    /// <summary>
    /// Reads in server order: position, collector ships, state, then an upgrade event and a
    /// speed-up event, each preceded by a presence flag.
    /// </summary>
    public override Sample bytesRead(TorleVan.Net.ByteBuffer data)
    {
        position.x = data.readFloat();
        position.y = data.readFloat();
        position.z = data.readFloat();
        refineShips.Clear();

        byte refineShipCount = data.readByte_();


        for (int j = 0; j < refineShipCount; j++)
        {

            short sid = data.readShort();

            RefineShip ship = SampleFactory.refineShipSample.getInstance(sid) as RefineShip;

            if (ship != null)
            {
                ship.bytesRead(data);
                refineShips.Add(ship);
            }
            else
            {
                // An unknown ship sid is logged and left out of the list.
                UnityEngine.Debug.Log("refineShipSample sid readerro=" + sid);
            }
        }



        state = data.readByte_();

        if (data.readBool())
        {
            upgradeEvent = new RefineBuildingEvent();
            upgradeEvent.bytesRead(data);
        }


        if (data.readBool())
        {
            // Assigning through the property sets InSpeedUp and fires speedUpChange before the
            // event's own data is read.
            SpeedupEvent = new RefineSpeedUpEvent();
            SpeedupEvent.bytesRead(data);
        }

        return this;
    }


    /// <summary>
    /// Example: capacity 1000 with next level 1500 gives CAP_MAX 2500, bars 0.4 and 0.6, value 1000
    /// with 1500 remaining.
    /// </summary>
    public override List<BuildingInfo> getInfo()
    {
        List<BuildingInfo> infos = new List<BuildingInfo>();

        RefineBuilding data = (RefineBuilding)(SampleFactory.buildingSample.get(nextLevelSid) ?? this);

        CAP_MAX = this.resourceCap;
        if (nextLevelSid != 0)
        {
            CAP_MAX += data.resourceCap;
        }

        BuildingInfo crystalInfo = new BuildingInfo("Icon_resources_metal_capacity", Localization.Get("RefineBuilding_cCap"), (float)resourceCap / (float)CAP_MAX, (float)data.resourceCap / (float)CAP_MAX, resourceCap, CAP_MAX - resourceCap);

        infos.Add(crystalInfo);

        return infos;
    }

    public delegate void SpeedUpStateChange(bool inSpeedUp);

    public delegate void ResCountChange(int resCount);
}
