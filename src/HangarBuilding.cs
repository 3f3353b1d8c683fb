using UnityEngine;
using System.Collections.Generic;
using TorleVan.Net;
using System.Xml.Serialization;

public class HangarBuilding:Building
{
    [XmlAttribute("storePop")]
    public int storePop = 1;

    public static int CAP_MAX = 0;

    public HangarBuilding()
    {
        buildLocation = 1;
    }
    /// <summary>
    /// CAP_MAX is a shared static value overwritten on every call. At the top level (nextLevelSid 0)
    /// this level stands in for the next one.
    /// </summary>
    public override List<BuildingInfo> getInfo()
    {
        CAP_MAX = storePop;
        HangarBuilding next = (HangarBuilding)(SampleFactory.buildingSample.get(nextLevelSid) ?? this);

        if (nextLevelSid != 0)
        {
            CAP_MAX += next.storePop;

        }

        List<BuildingInfo> list = new List<BuildingInfo>();
        // The bars show this level's and the next level's capacity as parts of their sum, e.g. 2
        // and 3 give 0.4 and 0.6.
        BuildingInfo info = new BuildingInfo("Icon_Set up_team", Localization.Get("HangarBuilding_cap"), (float)(this.storePop) / (float)CAP_MAX, (float)next.storePop / (float)CAP_MAX,
            this.storePop,CAP_MAX - this.storePop);
        list.Add(info);
        return list;
    }
}
