/*
 * Describes a center building level loaded from XML attributes, and turns its metal and crystal
 * storage caps into two display rows. init parses the unlock list after the sample is loaded.
 * getInfo compares this level's caps with the next level's and writes the combined totals into the
 * shared static maxima.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using TorleVan.Net;
public class CenterBuilding:Building
{
    /// <summary>
    /// These are shared by every instance, and getInfo overwrites them on each call, so they hold
    /// the totals of whichever level was described last.
    /// </summary>
    public static int METALCAP_MAX = 0;
    public static int CRYSTALCAP_MAX = 0;
    [XmlAttribute("needPlayLevel")]
    public short needPlayLevel;
    [XmlAttribute("unlockType")]
    public string unlockType;
    [XmlAttribute("metalCap")]
    public int metalCap;
    [XmlAttribute("crystalCap")]
    public int crystalCap;
    [XmlAttribute("energyCap")]
    public int energyCap;
    [XmlAttribute("proEnergy")]
    public int proEnergy;
    [XmlIgnore]
    public int[] unlockBlds;
    
    public CenterBuilding()
    {
        buildLocation = 1;
        sortIndex = 0;
    }
    // Runs when the loaded sample is added to its table, after its attributes are assigned.
    public override void init()
    {
        unlockBlds = ToolKit.SplitStringToInts(unlockType);
    }
    public override List<BuildingInfo> getInfo()
    {
        METALCAP_MAX = metalCap;
        CRYSTALCAP_MAX = crystalCap;
        // At the top level (nextLevelSid 0) this level stands in for the next one.
        CenterBuilding next = (CenterBuilding)(SampleFactory.buildingSample.get(nextLevelSid) ?? this);
        // Worked example: metalCap 100 and a next level of 150 give METALCAP_MAX 250, so the
        // current bar is 0.4, the next bar is 0.6 and the shown remainder is 150. At the top level
        // nothing is added, so both bars use the same cap and the remainder is 0.
        if (nextLevelSid != 0)
        {
            METALCAP_MAX += next.metalCap;
            CRYSTALCAP_MAX += next.crystalCap;
        }
        List<BuildingInfo> infos = new List<BuildingInfo>();
        BuildingInfo metalCapInfo = new BuildingInfo("Icon_resources_03", Localization.Get("CenterBuilding_mcap"), metalCap*1.0f/METALCAP_MAX,
                                                     next.metalCap*1.0f/METALCAP_MAX, metalCap, METALCAP_MAX - metalCap);
        BuildingInfo crystalCapInfo = new BuildingInfo("Icon_resources_04", Localization.Get("CenterBuilding_ccap"), crystalCap*1.0f/CRYSTALCAP_MAX,
                                                       next.crystalCap*1.0f/CRYSTALCAP_MAX, crystalCap, CRYSTALCAP_MAX-crystalCap);
        infos.Add(metalCapInfo);
        infos.Add(crystalCapInfo);
        return infos;
    }
}
